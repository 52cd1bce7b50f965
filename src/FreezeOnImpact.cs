/*
 * On its first collision, the object sticks to what it hit: it is frozen, parented to the other
 * object and stripped of collider and rigidbody, then destroyed three to six seconds later.
 */
using UnityEngine;

public class FreezeOnImpact : MonoBehaviour {

	public void OnCollisionEnter(Collision col){

		gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		gameObject.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Discrete;
		gameObject.transform.SetParent(col.transform);
		gameObject.GetComponent<Collider>().enabled = false;
		Destroy(gameObject.GetComponent<Rigidbody>());

		if(gameObject.GetComponent<Weapon>() != null){

			gameObject.GetComponent<Weapon>().OnCollisionEnter(col);
			gameObject.GetComponent<Weapon>().deactivated = true;
		}

		// Removing this component stops later collisions from running this again.
		Destroy(this);
		Destroy(gameObject,Random.Range(3f,6f));
	}
}
