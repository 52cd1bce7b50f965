/*
 * On each enable, plays the default clip through the unscaled extension, so it animates even when
 * Time.timeScale is zero.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class UnscaledUIAnimation : MonoBehaviour {

    Animation anim;

	void OnEnable () {
        anim = gameObject.GetComponent<Animation>();

        StopCoroutine(anim.Play(anim.clip.name,false,null));
        StartCoroutine(anim.Play(anim.clip.name,false, null));
    }
}
