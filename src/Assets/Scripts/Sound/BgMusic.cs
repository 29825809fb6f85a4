/*
 * Plays background music as a single instance registered in Blackboard.bgMusic. Any later copy
 * removes its own component in Awake. nextPlaying selects the track: 0 for menu, 1 for main, 2 for
 * beach. A setter that changes it starts a fade-out, and at silence ChangeClip swaps clips and the
 * volume fades back in at fadeinSpeed per second. The modifier starts at 0, so the first Update
 * loads the main track and fades it in.
 */
using UnityEngine;


public class BgMusic : MonoBehaviour {

	public int nextPlaying = 1; 
	
	public AudioClip startLoopClip;
	public AudioClip beachLoopClip;
	public AudioClip introClip;
	public AudioClip loopClip;
	
	private AudioSource introSource;
	private AudioSource loopSource;
	
	private float fadeinSpeed = 1.0f;
	private float fadeinModifier;
	
	private bool fadeout = false;
	
	public bool isPlaying {
		get {
			return introSource.isPlaying || loopSource.isPlaying;
		}
	}
	
	private void Awake(){
		if(Blackboard.bgMusic != null){
			Destroy(this);
			return;
		}
		
		Blackboard.bgMusic = this;
		
		introSource = gameObject.AddComponent<AudioSource>();
		loopSource = gameObject.AddComponent<AudioSource>();
		loopSource.playOnAwake = false;
		introSource.playOnAwake = false;
		
		introSource.loop = false;
		loopSource.loop = true;
	}
	
	void OnLevelWasLoaded(int level){
		// The menu loop does not replace the beach loop that is already playing.
		if(level == Blackboard.settings.sceneNumberMenu && nextPlaying != 2){
			SetMenuLoop();
		} else if (level == Blackboard.settings.sceneNumberVictory){
			SetBeachLoop();
		} else if (level > Blackboard.settings.sceneNumberFirstLevel){
			SetMainLoop();
		}
	}
	
	public void SetMenuLoop(){
		if(nextPlaying != 0){
			nextPlaying = 0;
			fadeout = true;
		}
	}
	
	public void SetMainLoop(){
		if(nextPlaying != 1){
			nextPlaying = 1;
			fadeout = true;
		}
	}
	
	public void SetBeachLoop(){
		if(nextPlaying != 2){
			nextPlaying = 2;
			fadeout = true;
		}
	}
	
	public void Start(){
		SetVolume();
	}
	
	private void Update () {
		TakeCareOfChangingSongs();
		SetVolume();
	}
	
	private void TakeCareOfChangingSongs(){
		if (fadeout) {
			fadeinModifier = Mathf.Clamp01(fadeinModifier - fadeinSpeed * Time.deltaTime);
			if(fadeinModifier == 0.0f){
				fadeout = false;
			}
		} else if(fadeinModifier < 1.0f){
			// The clip changes only at full silence, whether after a fade-out or on the first
			// frame.
			if(fadeinModifier == 0.0f){
				ChangeClip();
			}
			fadeinModifier = Mathf.Clamp01(fadeinModifier + fadeinSpeed * Time.deltaTime);
		}
	}
	
	private void ChangeClip(){
		introSource.Stop();
		loopSource.Stop();
		if(nextPlaying == 0){
			introSource.clip = null;
			loopSource.clip = startLoopClip;
			loopSource.Play();
		} else if(nextPlaying == 1){
			introSource.clip = introClip;
			loopSource.clip = loopClip;
			introSource.Play();
			// The loop is scheduled on the audio clock to start when the intro ends.
			loopSource.PlayScheduled( AudioSettings.dspTime + introClip.length);
		} else if(nextPlaying == 2){
			introSource.clip = null;
			loopSource.clip = beachLoopClip;
			loopSource.Play();
		} else {
			introSource.clip = null;
			loopSource.clip = null; 
		}
	}

	private void SetVolume(){
		introSource.volume = Blackboard.settings.volumeMusic * fadeinModifier;
		loopSource.volume = Blackboard.settings.volumeMusic * fadeinModifier;
	}
	
}
