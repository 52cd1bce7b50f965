using UnityEngine;

/// <summary>
/// A wooden siege tower; destroyed when its health reaches 0.
/// </summary>
public class Tower : MonoBehaviour {

	public float health = 500f;

	public void addDamage(float amount) {
		health -= amount;
		if (health <= 0f) {
			Destroy(gameObject);
		}
	}
}
