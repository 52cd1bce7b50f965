using UnityEngine;

/// <summary>
/// A shot that deals damage to the character it hits, once; then it is spent and removed.
/// </summary>
public class Projectile : MonoBehaviour {

	public float damage;

	void OnCollisionEnter(Collision col) {
		// Disabled at once, so further contacts this frame get no message.
		enabled = false;
		HealthComponent health = col.transform.root.GetComponent<HealthComponent>();
		if (health != null) {
			health.addDamage(damage);
		}
		Destroy(gameObject);
	}
}
