using System.Collections.Generic;
using UnityEngine;

public class SoundBank : MonoBehaviour {
	public List<AudioClip> explosions;
	public List<AudioClip> hitTheGround;
	public List<AudioClip> throws;
	public List<AudioClip> checkpoint;
	public List<AudioClip> landing;
	public List<AudioClip> splashes;
	public AudioClip sliding;
	public AudioClip whistlingWind;
	
	// Use this for initialization
	public void Awake() {
		Blackboard.soundBank = this;
	}

	/// <summary>
	/// Each getter picks uniformly from its list. The integer Random.Range excludes the upper
	/// bound, so the index stays in range. An empty list throws.
	/// </summary>
	public AudioClip GetRandomExplosion() {
		return explosions[Random.Range(0, explosions.Count)];
	}
	public AudioClip GetRandomHitTheGround() {
		return hitTheGround[Random.Range(0, hitTheGround.Count)];
	}
	public AudioClip GetRandomThrows() {
		return throws[Random.Range(0, throws.Count)];
	}
	public AudioClip GetRandomCheckpoint() {
		return checkpoint[Random.Range(0, checkpoint.Count)];
	}
	public AudioClip GetRandomLanding() {
		return landing[Random.Range(0, landing.Count)];
	}
	public AudioClip GetRandomSplash() {
		return splashes[Random.Range(0, splashes.Count)];
	}
}
