using UnityEngine;

/// <summary>
/// Keeps the last order (a target unit or a point) and walks toward it on the ground plane each
/// frame, stopping within attackDistance of a target or about 1 unit of a point. A target in reach
/// is swung at: swingTime of swinging (the Animator's "IsAttacking" set), then swingPause.
/// </summary>
public class AI : MonoBehaviour {

	public float followDistance = 30f;
	public float minAttackDistance = 0f;
	public float attackDistance = 1.5f;
	public float movementSpeed = 3f;
	public bool isOnPlatform;
	public bool followPlayer;
	public bool moveSlowlyTowardsFarTargets;
	public Unit target;

	const float swingTime = 0.5f;
	const float swingPause = 0.5f;
	// A unit that stopped at attackDistance is in reach, whatever the rounding of its last step.
	const float reachTolerance = 0.01f;

	bool hasPoint;
	Vector3 point;
	bool swinging;
	Unit swingTarget;
	float swingTimer;

	// True only while attacking: during a swing at the current target.
	public bool AttackAllowed {
		get { return swinging && target != null && target == swingTarget; }
	}

	public void moveToTarget(Unit unit) {
		target = unit;
		hasPoint = false;
	}

	public void moveToPoint(Vector3 position) {
		target = null;
		point = position;
		hasPoint = true;
	}

	public void stopMoving() {
		target = null;
		hasPoint = false;
	}

	protected virtual void Update() {
		// A destroyed target, or one whose Unit was removed, is dropped.
		if (target == null) {
			target = null;
		}
		swing();
		Vector3 way;
		float stopAt;
		if (target != null) {
			way = flatTo(target.transform.position);
			stopAt = attackDistance;
		}
		else if (hasPoint) {
			way = flatTo(point);
			stopAt = 1f;
		}
		else {
			return;
		}
		float left = way.magnitude - stopAt;
		if (left <= 0f) {
			return;
		}
		float stepLength = movementSpeed * Time.deltaTime;
		Vector3 step = way.normalized * (stepLength < left ? stepLength : left);
		transform.LookAt(transform.position + way);
		CharacterController controller = GetComponent<CharacterController>();
		if (controller != null) {
			controller.Move(step);
		}
		else {
			transform.position += step;
		}
	}

	void swing() {
		swingTimer -= Time.deltaTime;
		if (swingTimer > 0f) {
			return;
		}
		Animator animator = GetComponent<Animator>();
		if (swinging) {
			swinging = false;
			swingTimer = swingPause;
			if (animator != null) {
				animator.SetInteger("IsAttacking", 0);
			}
		}
		else if (target != null && flatTo(target.transform.position).magnitude <= attackDistance + reachTolerance) {
			swinging = true;
			swingTarget = target;
			swingTimer = swingTime;
			if (animator != null) {
				animator.SetInteger("IsAttacking", 1);
			}
		}
	}

	Vector3 flatTo(Vector3 position) {
		Vector3 way = position - transform.position;
		way.y = 0f;
		return way;
	}

	// Siege engines: a copy of the prefab at from, facing to, its Rigidbody's velocity toward it.
	protected void launch(GameObject prefab, Vector3 from, Vector3 to, float power) {
		GameObject shot = Instantiate(prefab, from, Quaternion.identity);
		shot.transform.LookAt(to);
		Rigidbody body = shot.GetComponent<Rigidbody>();
		if (body != null) {
			body.velocity = (to - from).normalized * power;
		}
	}
}
