using UnityEngine;

public class ShowControlHUD : MonoBehaviour {
	private Material messageMaterial;
	public float  fadeInDuration = 1f;
	public float  fadeOutDuration = 1f;
	public float  defaultShowDuration = 3f;
	public string colorName = "_TintColor";
	private bool  showMessage;
	private float currentAlpha;
	public  bool  showAtStart;
	
	private float startedShowingTime = float.MinValue;
	
	
	void Awake () {
		messageMaterial = renderer.material;
		if (showAtStart) {
			ShowMessage(true);
		}
	}
	

	void Update () {
		// Negative Brake input re-shows the hint.
		if (Input.GetAxis("Brake") < 0) {
			ShowMessage(true);
		}
		
		// The hint hides after fade-in plus display time. With the defaults, it is fully visible
		// at 1s, hides at 4s and is transparent at 5s.
		if (Time.time - startedShowingTime > defaultShowDuration + fadeInDuration) {
			showMessage = false;
		}
		Transition();
	}
	
	public void ShowMessage(bool show) {
		if (show && !showMessage) {
			startedShowingTime = Time.time;
		} else if (show && startedShowingTime + fadeInDuration < Time.time){
			startedShowingTime = Time.time - fadeInDuration;
		}
		showMessage = show;
	}
	
	protected void Transition() {
		Color c = messageMaterial.GetColor(colorName);
		currentAlpha = c.a;
		if (showMessage) {
			currentAlpha = Mathf.Clamp01((Time.time-startedShowingTime)/fadeInDuration);
		} else {
			// Fade-out runs from the scheduled hide time. The initial MinValue start time clamps
			// alpha to 0.
			currentAlpha = Mathf.Clamp01(1f-(Time.time-(startedShowingTime+fadeInDuration+defaultShowDuration))/fadeOutDuration);
		}
		
		c.a = currentAlpha;
		messageMaterial.SetColor(colorName, c);
	}
}
