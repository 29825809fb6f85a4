/*
 * Drives the main menu, which switches between a main screen of 3D buttons, a credits and options
 * panel, and a level list with highscores. Update polls a pending ghost-run download and reads
 * keys and volume-bar drags. It then calls CheckMenuStateChanges, which raycasts left-button
 * presses against colliders on the "GUI" layer and sets showCredits and showLevels. SetMenuState
 * then shows or hides the 3D objects to match, and OnGUI draws the panels with immediate-mode GUI
 * from the same flags. The shared waitingForButtonUp flag is set after each action and cleared
 * only when nothing is held, so one press triggers one action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuScript : MonoBehaviour
{
    public GameObject musicVolumeBar;
    public GameObject sfxVolumeBar;
    public GameObject creditsButton;
    public GameObject levelButton;
    public GameObject playButton;
    public GameObject title;

    public Font creditsFont;

    public Camera menuCamera;
    public GUIStyle style;

    private AudioSource audioSourceFx;

    private bool showLevels;
    private bool showCredits;
    private bool waitingForButtonUp;
    private bool clickedEmpty;
    /// <summary>
    /// Chooses whether GetScore and GetTenBestScoresForLevel read local or global scores; starts on
    /// local and is switched to global once, in Update, when global scores first arrive without
    /// error.
    /// </summary>
    private bool localHighscores = true;
    /// <summary>
    /// Windowed resolution to return to when leaving fullscreen; captured in Start and again just
    /// before going fullscreen.
    /// </summary>
    private Resolution origResulution;

    /// <summary>
    /// The volume bar the current press started on, so a drag stays bound to that one bar even if
    /// the pointer crosses the other; reset to null when the button is released.
    /// </summary>
    private GameObject buttonedDownOnObject;

    private string credits = "Developer One\r\nhttp://developer-one.example\r\n\r\nDeveloper Two\r\nhttp://developer-two.example\r\n\r\nMusic:\r\nComposer One (#100877)\r\nComposer Two (#141159)\r\ncomposer3 (#172707)\r\n@freesound.org\r\n\r\nSound effects:\r\nsounduser1 (#77339)\r\nsounduser2(#89545)\r\nsounduser3 (#94715)\r\nsounduser4 (#170146)\r\nsounduser5 (#191694)\r\nsounduser6 (#112513)\r\nsounduser7 (#156896)\r\nsounduser8.example (#110391)\r\n@freesound.org";

    /// <summary>
    /// Bottom 30% strip of the screen: on a screen 1080 pixels high it starts at y 756 and is 324
    /// pixels tall.
    /// </summary>
    private Rect OptionsRects
    {
        get { return new Rect(0f, Screen.height - Screen.height * 0.3f, Screen.width, Screen.height * 0.3f); }
    }

    private void Awake()
    {
        // Registering in Awake makes the menu reachable through Blackboard before any Start method
        // runs.
        Blackboard.menuScript = this;
    }

    private void Start()
    {
        // The sound effects source sits on the same object as the scene's AudioListener and is
        // played to preview the effects volume while its bar is dragged.
        audioSourceFx = FindObjectOfType<AudioListener>().GetComponent<AudioSource>();
        if (creditsFont == null)
            creditsFont = Blackboard.settings.gameFont;

        // The volume bars belong to the credits panel only, so they start hidden until
        // SetMenuState shows them.
        musicVolumeBar.SetActive(false);
        sfxVolumeBar.SetActive(false);
        origResulution = Screen.currentResolution;
    }

    private void Update()
    {
        // While a global ghost run is downloading, all other menu input is skipped by the return
        // below.
        if (fetchGhostRun != null)
        {
            if (fetchGhostRun.isDone)
            {
                // On error the ghost XML keeps whatever value it had, and the level is loaded
                // anyway.
                if (fetchGhostRun.error != null)
                {
                    Debug.LogError("Error in fetching a ghost run: " + fetchGhostRun.error);
                }
                else
                {
                    Blackboard.settings.ghostReplayXml = fetchGhostRun.text;
                }

                // levelToPlayAfterRunLoaded is 1-based, so level 3 with a first-level scene of 2
                // loads scene 4.
                Application.LoadLevel(levelToPlayAfterRunLoaded + Blackboard.settings.sceneNumberFirstLevel - 1);
            }

            // Escape drops the request, so the menu stops waiting and no level is loaded from it.
            if (Input.GetKeyDown(KeyCode.Escape))
                fetchGhostRun = null;

            return;
        }

        if (showLevels)
        {
            //Click event handling is in OnGUI.
        }
        else if (showCredits)
        {
            // Volume drags are handled only in the credits state, the one state in which the bars
            // are visible.
            DoVolumeControls(Input.mousePosition);
        }
        else
        {
            // While a press from an earlier action is still held, Escape and Space are ignored, so
            // the Escape that closed a panel does not also quit.
            if (waitingForButtonUp)
            {
                //Don't do anything if waiting for button up.
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.Log("Quitting now");
                Application.Quit();
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                Application.LoadLevel(Blackboard.settings.sceneNumberFirstLevel);
            }
        }

        // alreadyChanged limits this switch to one time, so a later manual toggle back to local
        // scores is not overridden every frame.
        if (ScoreClientCommunication.doneReceivingGlobalScores && !Blackboard.scoring.thereWasCommunicationError && !alreadyChanged)
        {
            alreadyChanged = true;
            localHighscores = false;
        }

        // Runs in every state, including while a panel is open.
        CheckMenuStateChanges();
    }

    private void DoVolumeControls(Vector3 p)
    {
        // Releasing the button ends any drag.
        if (!Input.GetMouseButton(0))
        {
            buttonedDownOnObject = null;
            return;
        }

        // A press that began somewhere other than a bar, such as on the credits button that opened
        // this panel, moves no bar until it is released.
        if (waitingForButtonUp && buttonedDownOnObject == null)
        {
            return;
        }

        Ray ray = menuCamera.ScreenPointToRay(p);
        Debug.DrawRay(ray.origin, ray.direction * 100f);
        // The mask built from the layer name keeps only colliders on the "GUI" layer.
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUI"));
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject == musicVolumeBar)
            {
                if (buttonedDownOnObject == null || buttonedDownOnObject == musicVolumeBar)
                {
                    buttonedDownOnObject = musicVolumeBar;

                    var bounds = musicVolumeBar.collider.bounds;
                    // Maps the hit's x position within the bar to a volume, stretched by 1.1 and
                    // shifted down by 0.05 so the ends are easy to reach: a fraction of 0.5 gives
                    // 0.5, 1 gives 1.05 clamped to 1, and anything below about 0.045 gives 0.
                    Blackboard.settings.volumeMusic = Mathf.Clamp01((1.1f * (hit.point.x - bounds.min.x) / (bounds.max.x - bounds.min.x)) - 0.05f);
                    waitingForButtonUp = true;
                    // A hit on the music bar skips the sound effects check for that same hit.
                    continue;
                }
            }

            if (hit.collider.gameObject == sfxVolumeBar)
            {
                if (buttonedDownOnObject == null || buttonedDownOnObject == sfxVolumeBar)
                {
                    buttonedDownOnObject = sfxVolumeBar;

                    var bounds = sfxVolumeBar.collider.bounds;
                    Blackboard.settings.volumeSfx = Mathf.Clamp01((1.1f * (hit.point.x - bounds.min.x) / (bounds.max.x - bounds.min.x)) - 0.05f);
                    // Applies the new level at once and starts the preview sound if it is idle, so
                    // the change is heard while dragging.
                    audioSourceFx.volume = Blackboard.settings.volumeSfx;
                    if (!audioSourceFx.isPlaying)
                        audioSourceFx.Play();
                    waitingForButtonUp = true;
                }
            }
        }
    }

    private void CheckMenuStateChanges()
    {
        // When no mouse button 0 and no key is held, waitingForButtonUp is cleared here and in no
        // other place.
        if (!Input.GetMouseButton(0) && !Input.anyKey && !Input.anyKeyDown)
        {
            waitingForButtonUp = false;
            return;
        }

        // Only the frame in which the left button goes down counts as a click.
        if (!Input.GetMouseButtonDown(0))
            return;

        Ray ray = menuCamera.ScreenPointToRay(Input.mousePosition);
        // Stays true only if the ray hits nothing on the GUI layer; OnGUI reads it to close an
        // open panel on a click into empty space.
        clickedEmpty = true;
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUI"));
        foreach (RaycastHit hit in hits)
        {
            // Any collider on the GUI layer counts as a hit, not only the three buttons.
            clickedEmpty = false;

            if (hit.collider.gameObject == creditsButton)
            {
                // showLevels is left unchanged here; SetMenuState clears it when credits are on.
                showCredits = true;
                continue;
            }

            if (hit.collider.gameObject == levelButton)
            {
                showLevels = true;
                showCredits = false;
                continue;
            }

            if (hit.collider.gameObject == playButton)
            {
                // Clearing the ghost XML starts the level without a ghost replay.
                Blackboard.settings.ghostReplayXml = null;
                Application.LoadLevel(Blackboard.settings.sceneNumberFirstLevel);
                continue;
            }
        }

        // SetMenuState runs after all hits have been checked, so the objects match the final
        // flags.
        if (!clickedEmpty)
        {
            SetMenuState();
            waitingForButtonUp = true;
        }
    }

    /// <summary>
    /// Credits win over levels if both flags are set. The main buttons and title are shown only
    /// when neither panel is open, and the volume bars only with credits.
    /// </summary>
    private void SetMenuState()
    {
        if (showCredits)
            showLevels = false;

        musicVolumeBar.SetActive(showCredits);
        sfxVolumeBar.SetActive(showCredits);
        creditsButton.SetActive(showCredits == false && showLevels == false);
        levelButton.SetActive(showCredits == false && showLevels == false);
        playButton.SetActive(showCredits == false && showLevels == false);
        title    .SetActive(showCredits == false && showLevels == false);
    }

    private ScoreEntry GetScore(int level, int place)
    {
        // level is 1-based, as the level list passes it.
        if (localHighscores)
            return ScoreClientCommunication.GetLocalScore(level, place);
        else
            return ScoreClientCommunication.GetGlobalScore(level, place);
    }

    private List<ScoreEntry> GetTenBestScoresForLevel(int level)
    {
        if (localHighscores)
            return ScoreClientCommunication.GetTenBestLocalScores(level);
        else
            return ScoreClientCommunication.GetTenBestGlobalScores(level);
    }

    /// <summary>
    /// Set by Update the first time global scores arrive without error.
    /// </summary>
    private bool alreadyChanged;
    /// <summary>
    /// Download of a global ghost run, started from the level list and finished in Update; null
    /// when none is pending.
    /// </summary>
    private WWW fetchGhostRun;
    /// <summary>
    /// 1-based level to load once fetchGhostRun completes.
    /// </summary>
    private int levelToPlayAfterRunLoaded;
    private void OnGUI()
    {
        // A fresh copy of style on each call keeps the font size, alignment and padding set by one
        // panel from carrying into the next frame.
        GUI.skin.label = new GUIStyle(style);

        if (showCredits)
        {
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
            // Font sizes follow screen height: on 1080 pixels, 0.02 gives 22 and 0.04 gives 43
            // after rounding.
            GUI.skin.label.fontSize = Mathf.RoundToInt(Screen.height * 0.02f);

            var height = Screen.height * 0.8f;
            GUILayout.BeginArea(new Rect(20f, Screen.height - height, Screen.width, height));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical();

            GUI.skin.label.padding.bottom = -3;
            // Buttons are built from the label style so they read as plain text, with a 10-pixel
            // bottom margin between them.
            GUI.skin.button = new GUIStyle(GUI.skin.label);
            GUI.skin.button.margin = new RectOffset(GUI.skin.label.margin.left, GUI.skin.label.margin.right, GUI.skin.label.margin.top, 10);
            GUI.skin.button.overflow.bottom = 6;

            GUI.skin.label.normal.background = null;
            GUI.skin.button.fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
            GUI.skin.button.alignment = TextAnchor.UpperCenter;
            // A null or empty name shows "Set name"; otherwise the current name appears under
            // "Change name".
            if (GUILayout.Button(Blackboard.settings.PlayerName == null || Blackboard.settings.PlayerName.Length == 0 ? "Set name" : "Change name\n" + Blackboard.settings.PlayerName))
            {
                // The static field makes the name entry scene return to the menu instead of to its
                // default next scene.
                NameEntryScript.sceneAfterThis = Blackboard.settings.sceneNumberMenu;
                Application.LoadLevel(Blackboard.settings.sceneNumberNameEntry);
            }

            if (GUILayout.Button("Toggle Fullscreen"))
            {
                // Going fullscreen saves the current resolution and uses the last entry of
                // Screen.resolutions; leaving fullscreen restores the saved one. The third
                // argument flips the current fullscreen state.
                if (Screen.fullScreen == false)
                {
                    origResulution = Screen.currentResolution;
                    Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, !Screen.fullScreen);
                }
                else
                {
                    Screen.SetResolution(origResulution.width, origResulution.height, !Screen.fullScreen);
                }
            }

            GUI.skin.button.alignment = TextAnchor.UpperLeft;
            GUI.skin.button.fontSize = Mathf.RoundToInt(Screen.height * 0.02f);
            GUILayout.Space(Screen.height * 0.04f);

            var creditLines = credits.Replace("\r\n", "\n").Split('\n');
            foreach (var item in creditLines)
            {
                if (item.StartsWith("http://"))
                {
                    // The waitingForButtonUp check keeps one press from opening a link more than
                    // once.
                    if (GUILayout.Button(item) && !waitingForButtonUp)
                    {
                        Application.OpenURL(item);
                        waitingForButtonUp = true;
                    }
                }
                else if (item.Length == 0)
                {
                    GUILayout.Space(GUI.skin.label.fontSize * 0.7f);
                }
                else
                {
                    GUILayout.Label(item);
                }
            }
            GUILayout.Space(10);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
        else if (showLevels)
        {
            var height = Screen.height;
            GUILayout.BeginArea(new Rect(10, 10, Screen.width - 20, height - 20));
            GUI.skin.label.alignment =  TextAnchor.UpperCenter;
            GUI.skin.label.fontSize = Mathf.RoundToInt(Screen.height * 0.07f);
            GUI.skin.label.normal.background = null;
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUI.skin.label.fontSize = Mathf.RoundToInt(Screen.height * 0.07f);
            GUILayout.Label("Choose level");
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUI.skin.button.fontSize = Mathf.RoundToInt(Mathf.Min(Screen.height * 0.02f, Screen.width * 0.02f));
            // The delete option appears only while local scores are shown.
            if (localHighscores && GUILayout.Button("Delete local highscores"))
            {
                var playerName = Blackboard.settings.PlayerName;
                var music = Blackboard.settings.volumeMusic;
                var sfx = Blackboard.settings.volumeSfx;
                // DeleteAll wipes every PlayerPrefs key, so the name and both volumes are read
                // beforehand and written back afterwards; the local scores are then reloaded so
                // the list shows the emptied state.
                PlayerPrefs.DeleteAll();
                Blackboard.settings.PlayerName = playerName;
                Blackboard.settings.volumeMusic = music;
                Blackboard.settings.volumeSfx = sfx;
                Blackboard.scoring.LoadLocalScores();
                waitingForButtonUp = true;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUI.skin.label.alignment =  TextAnchor.UpperLeft;
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUI.skin.label.clipping = TextClipping.Clip;
            // Inside this block levelButton names this local style, not the levelButton field.
            GUIStyle levelButton = new GUIStyle(style);
            levelButton.clipping = TextClipping.Clip;
            levelButton.fontSize = Mathf.RoundToInt(Mathf.Min(Screen.height * 0.1f, Screen.width * 0.1f));
            levelButton.alignment = TextAnchor.LowerCenter;
            var buttonBigFont = Mathf.RoundToInt(Mathf.Min(Screen.height * 0.02f, Screen.width * 0.02f));
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
            GUI.skin.label.fontSize = buttonBigFont;
            GUI.skin.label.normal.background = null;
            GUIStyle scoreButton = new GUIStyle(levelButton);
            scoreButton.alignment = TextAnchor.UpperLeft;
            scoreButton.fontSize = buttonBigFont;
            levelButton.margin = new RectOffset(0, 0, 0, 10);
            levelButton.overflow = new RectOffset(0, 0, 0, 0);

            for (int i = 0; i < Blackboard.settings.levelCount; i++)
            {
                // Each column gets an equal share, with one share left over for the flexible
                // spaces: a width of 1920 with 5 levels gives 1920/6 = 320 pixels per column, by
                // integer division.
                GUILayout.BeginVertical(GUILayout.Width(Screen.width / (Blackboard.settings.levelCount + 1)));
                GUILayout.BeginHorizontal();
                GUILayout.Space(Screen.width * 0.01f);
                GUI.skin.button = levelButton;
                // The label is 1-based while the scene is sceneNumberFirstLevel + i, so button "1"
                // loads the first level scene.
                if (GUILayout.Button(i + 1 + "", GUILayout.ExpandWidth(true)) && !waitingForButtonUp)
                {
                    Blackboard.settings.ghostReplayXml = null;
                    Application.LoadLevel(Blackboard.settings.sceneNumberFirstLevel + i);
                    waitingForButtonUp = true;
                }
                GUILayout.Space(Screen.width * 0.01f);
                GUILayout.EndHorizontal();

                GUI.skin.label.alignment = TextAnchor.UpperLeft;
                foreach (var score in GetTenBestScoresForLevel(i + 1))
                {
                    // A zero time marks an empty slot.
                    if (score.time == 0)
                        continue;

                    string timeString;
                    // Times over a minute include minutes: 75.5 seconds shows as "1:15.50" and
                    // 42.3 seconds as "42.30".
                    if (score.time > 60)
                    {
                        timeString = new DateTime().Add(TimeSpan.FromSeconds(score.time)).ToString("m:ss.ff");
                    }
                    else
                    {
                        timeString = new DateTime().Add(TimeSpan.FromSeconds(score.time)).ToString("ss.ff");
                    }
                    var text = timeString + " " + score.name;

                    // An entry becomes a replay button only if its ghost is reachable, through a
                    // runpath for global scores or stored ghost XML for local ones; otherwise it
                    // is a plain label.
                    if ((!localHighscores && score.runpath == null)
                    ||  (localHighscores && score.ghostXml == null))
                    {
                        GUILayout.Label(text, GUILayout.ExpandWidth(true), GUILayout.MinWidth(10));
                    }
                    else
                    {
                        GUI.skin.button = scoreButton;
                        if (GUILayout.Button(text, GUILayout.ExpandWidth(true), GUILayout.MinWidth(10)))
                        {
                            // Local ghosts load at once; global ones are downloaded first, and
                            // Update loads the level when the download finishes.
                            if (localHighscores)
                            {
                                Blackboard.settings.ghostReplayXml = score.ghostXml;
                                Application.LoadLevel(score.level + Blackboard.settings.sceneNumberFirstLevel - 1);
                            }
                            else
                            {
                                levelToPlayAfterRunLoaded = score.level;                                
                                fetchGhostRun = ScoreClientCommunication.FetchGhostRun(score.runpath);
                            }
                            waitingForButtonUp = true;
                        }
                    }
                }
                GUILayout.EndVertical();
                GUILayout.FlexibleSpace();
            }
            GUILayout.EndHorizontal();

            GUI.skin.button = style;
            GUI.skin.button.alignment = TextAnchor.LowerCenter;
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUI.skin.button.fontSize = Mathf.RoundToInt(Mathf.Min(Screen.height * 0.02f, Screen.width * 0.02f));
            if (!localHighscores)
            {
                // The global status button shows "Loading..." before the waiting time starts, then
                // a countdown while waiting, then a reload option once scores are in. Clicking
                // either of the first two only sets the debounce flag.
                if (!ScoreClientCommunication.doneReceivingGlobalScores && ScoreClientCommunication.ScoreLoadWaitingTime == 0)
                {
                    if (GUILayout.Button("Loading..."))
                        waitingForButtonUp = true;
                }
                else if (!ScoreClientCommunication.doneReceivingGlobalScores)
                {
                    if (GUILayout.Button("Waiting (" + ScoreClientCommunication.ScoreLoadWaitingTime.ToString("0") + ")"))
                        waitingForButtonUp = true;
                }
                else if (GUILayout.Button("Reload global highscores."))
                {
                    ScoreClientCommunication.RefreshGlobalScores();
                    waitingForButtonUp = true;
                }
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button(localHighscores ? "View global highscores" : "View local highscores"))
            {
                // Toggling by hand also stops the one-time switch in Update from changing the
                // view, because alreadyChanged stays set.
                localHighscores = !localHighscores;
                waitingForButtonUp = true;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }
        else if (ScoreClientCommunication.updateAvailble)
        {
            GUI.skin.label.fontSize = Mathf.RoundToInt(Screen.height * 0.03f);
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            // The update notice appears only on the main screen, and the button takes the label
            // style so it looks like text; with no download URL it is a plain label.
            GUI.skin.button = GUI.skin.label;

            GUILayout.BeginArea(new Rect(0, 50, Screen.width, 200));
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            if (string.IsNullOrEmpty(ScoreClientCommunication.downloadServerUrl))
            {
                GUILayout.Label("Update available.");
            }
            else if (GUILayout.Button("Update available.\nClick here to download.") && !waitingForButtonUp)
            {
                Application.OpenURL(ScoreClientCommunication.downloadServerUrl);
                waitingForButtonUp = true;
            }

            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndArea();
        }

        if (!waitingForButtonUp)
        {
            if (showCredits || showLevels)
            {
                // Because && binds tighter than ||, any one of these closes the panel: a left
                // click on empty space, any right click, or Escape. Setting waitingForButtonUp
                // afterwards keeps the same press from reaching Update's quit or start keys.
                if (clickedEmpty
                && Event.current.isMouse && Event.current.button == 0
                || Event.current.isMouse && Event.current.button == 1
                || Event.current.isKey && Event.current.keyCode == KeyCode.Escape)
                {
                    showCredits = showLevels = false;
                    SetMenuState();
                    waitingForButtonUp = true;
                }
            }
        }
    }
}
