/*
 * Plays a random explosion clip at a random pitch and the sfx volume, fades the listed renderers'
 * tint alpha to zero after a short delay, and destroys itself once explosionLifeTime has passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplosionScript : MonoBehaviour {
	public float startFadingAfter = 0.25f;
	public float fadeDuration = 0.3f;
	public List<MeshRenderer> fadeAwayObjects;

	

	private AudioSource source;
	private float expiryTime;
	private float startFadingAt;

	// Use this for initialization
	void Start () {
		source = GetComponent<AudioSource>();
		source.clip = Blackboard.soundBank.GetRandomExplosion();
		source.rolloffMode = AudioRolloffMode.Linear;
		source.volume = Blackboard.settings.volumeSfx;
		source.loop = false;
		source.pitch = Random.Range (Blackboard.settings.explosionPitchMin, Blackboard.settings.explosionPitchMax);
		source.Play();
		expiryTime = Time.time + Blackboard.settings.explosionLifeTime;
		startFadingAt =  (Time.time + startFadingAfter);
	}
	
	void Update () {
		if (expiryTime <= Time.time) {
			Destroy (gameObject);
		}
		if (Time.time > startFadingAt) {
			foreach (MeshRenderer o in fadeAwayObjects) {
				Color c = o.material.GetColor("_TintColor");
				// With the defaults, fading starts 0.25 s after Start and reaches 0 at 0.55 s.
				// Lerp clamps, so the alpha stays at 0 afterwards.
				c.a = Mathf.Lerp(1, 0, (Time.time - startFadingAt) / fadeDuration);
				o.material.SetColor("_TintColor", c);
			}
		}
	}
}
