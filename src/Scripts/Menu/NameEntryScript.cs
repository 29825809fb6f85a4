/*
 * Lets the player type a name shown on a TextMesh, up to 20 characters, taking one typed character
 * per frame, with backspace removing the last one. Return stores the name in settings (null when
 * empty), stamps it on an existing ghost recording, and loads the next scene; Escape leaves
 * without storing it. The next scene is sceneAfterThis if a caller set it, otherwise the settings
 * default. Either key resets sceneAfterThis to -1, so the next visit uses the default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class NameEntryScript : MonoBehaviour
{
    /// <summary>
    /// -1 means go to settings.sceneAfterNameEntery; the menu sets it before loading this scene.
    /// </summary>
    public static int sceneAfterThis = -1;

    private TextMesh tm;
    private StringBuilder sb;

    private char backspace = '\b';

    private float nameEntryMinDurationEnd;

    private void Start()
    {
        tm = GetComponent<TextMesh>();
        // Return is ignored for the first second, so a Return still held from the previous scene
        // does not confirm at once.
        nameEntryMinDurationEnd = Time.time + 1f;
        sb = new StringBuilder();
        sb.Append(Blackboard.settings.PlayerName);
        // The pipe cursor is added only here; after an edit the name is shown without it.
        tm.text = sb.ToString() + "|";
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) && nameEntryMinDurationEnd < Time.time)
        {
            if (sb.Length > 0)
                Blackboard.settings.PlayerName = sb.ToString();
            else
                Blackboard.settings.PlayerName = null;

            if (sceneAfterThis == -1)
            {
                // The recording is saved again only when it has no name or a different one.
                if (Blackboard.settings.ghostRecord != null
                && (Blackboard.settings.ghostRecord.playerName == null
                || Blackboard.settings.PlayerName != Blackboard.settings.ghostRecord.playerName))
                {
                    Blackboard.settings.ghostRecord.playerName = Blackboard.settings.PlayerName;
                    Blackboard.ghostManager.SaveRecording();
                }
                Application.LoadLevel(Blackboard.settings.sceneAfterNameEntery);
            }
            else
            {
                Application.LoadLevel(sceneAfterThis);
            }
            sceneAfterThis = -1;
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (sceneAfterThis == -1)
                Application.LoadLevel(Blackboard.settings.sceneAfterNameEntery);
            else
                Application.LoadLevel(sceneAfterThis);
            sceneAfterThis = -1;
        }

        // Only the first character typed in this frame is used.
        if (Input.inputString.Length > 0)
        {
            if (Input.inputString[0] == backspace)
            {
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                    tm.text = sb.ToString();
                }
            }
            else if (sb.Length < 20)
            {
                sb.Append(Input.inputString[0]);
                tm.text = sb.ToString();
            }
        }
    }
}
