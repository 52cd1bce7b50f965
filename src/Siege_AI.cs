using UnityEngine;

/// <summary>
/// A siege engine that its crew drives and a player can man: a shot (its projectile prefab) flies
/// at the manning player's TargetPoint marker, then shootTimer runs down from reloadTime to 0.
/// </summary>
public class Siege_AI : AI {

	public Unit controlUnit;
	public bool deactivated;
	public GameObject projectilePrefab;
	public float projectileSpeed = 40f;
	public float reloadTime = 8f;
	public float shootTimer;
	public float lastShootTimer;

	protected override void Update() {
		// A manned (deactivated) engine takes no orders.
		if (!deactivated) {
			base.Update();
		}
		if (shootTimer > 0f) {
			shootTimer = shootTimer > Time.deltaTime ? shootTimer - Time.deltaTime : 0f;
		}
	}

	public void shootFromPlayer() {
		if (shootTimer > 0f) {
			return;
		}
		GameObject marker = controlUnit.GetComponent<CharacterMovementController>().targetPoint;
		launch(projectilePrefab, transform.position, marker.transform.position, projectileSpeed);
		shootTimer = lastShootTimer = reloadTime;
	}
}
