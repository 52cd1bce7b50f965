using UnityEngine;

/// <summary>
/// Plays one-shot effects: a short-lived object named after the effect, at the point, with a
/// playing AudioSource (there are no sound clips here).
/// </summary>
public static class SoundEffectController {

	public enum EffectType {
		Crossbow,
		HandCannon_Shot,
		Bow,
		Sword_Wood,
		Sword_Sword,
		Stab,
		Shield_Arrow
	}

	public static void playSoundEffect(EffectType type, Vector3 position, float volume) {
		if (!Settings.soundEffects) {
			return;
		}
		GameObject sound = new GameObject(type.ToString());
		sound.transform.position = position;
		AudioSource source = sound.AddComponent<AudioSource>();
		source.volume = volume * Settings.soundEffectVolume;
		source.Play();
		Object.Destroy(sound, 1f);
	}
}
