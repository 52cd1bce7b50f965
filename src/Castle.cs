using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A castle of parts; each part starts with partHealth and is destroyed when its health reaches 0.
/// </summary>
public class Castle : MonoBehaviour {

	public float partHealth = 1000f;

	Dictionary<GameObject, float> health = new Dictionary<GameObject, float>();

	public void addDamage(GameObject part, float amount) {
		float left;
		if (!health.TryGetValue(part, out left)) {
			left = partHealth;
		}
		left -= amount;
		health[part] = left;
		if (left <= 0f) {
			Destroy(part);
		}
	}
}
