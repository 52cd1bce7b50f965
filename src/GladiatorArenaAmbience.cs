/*
 * Makes the arena ambience swell on each reported kill and then ease back. Mood climbs 0.2 per
 * kill up to 1 and drives the source volume, and the chorus wet mixes drift toward it each frame.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(AudioChorusFilter))]

public class GladiatorArenaAmbience : MonoBehaviour {

	AudioSource source;
	AudioChorusFilter filter;

	[Range(0,1)]
	public float mood;
	
	void Start () {
		source = gameObject.GetComponent<AudioSource>();
		filter = gameObject.GetComponent<AudioChorusFilter>();

		// Subscribes to a static event; OnDestroy unsubscribes.
		KillNotifier.onEnemyKilled += OnNotification;

	}

	void OnDestroy () {
		KillNotifier.onEnemyKilled -= OnNotification;
	}

	void OnNotification(object sender, System.EventArgs e){

		mood += 0.2f;
		if(mood >1){mood = 1;}

		addMoodSpike();
	}


	void addMoodSpike(){
		if(filter != null){
			// Gives each kill a brief jump on the second mix before Update eases it back toward
			// mood.
			filter.wetMix2 += 1;
		}

	}
	
	
	void Update () {

		if(filter != null){
			// Lerping by frame time closes about 1.7% of the gap per frame at 60 frames per
			// second; the mixes are floored at 0.5.
			filter.wetMix1 = Mathf.Lerp(filter.wetMix1,mood,Time.deltaTime);
			filter.wetMix2 = Mathf.Lerp(filter.wetMix2,mood,Time.deltaTime);
			filter.wetMix3 = Mathf.Lerp(filter.wetMix3,mood,Time.deltaTime);

			if(filter.wetMix1 < 0.5f){filter.wetMix1 = 0.5f;}
			if(filter.wetMix2 < 0.5f){filter.wetMix2 = 0.5f;}
			if(filter.wetMix3 < 0.5f){filter.wetMix3 = 0.5f;}
		}
		if(source != null){
			source.volume = mood + 0.1f;
		}
		// Mood decays slowly: a full mood of 1 takes about 1000 seconds to reach zero.
		if(mood> 0){mood -= Time.deltaTime*0.001f;}

	}
}
