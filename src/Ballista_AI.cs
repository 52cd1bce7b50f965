using UnityEngine;

/// <summary>
/// A ballista: shoot() fires a bolt along the mechanics' barrel and sets shootTimer to reloadSpeed;
/// reload() then starts the reload, shootTimer running down to 0 (ready) in Update.
/// </summary>
public class Ballista_AI : AI {

	public Unit controlUnit;
	public bool deactivated;
	public GameObject ballistaMechanics;
	public GameObject projectilePrefab;
	public float projectileSpeed = 60f;
	public float shootTimer;
	public float reloadSpeed = 5f;

	bool reloading;

	protected override void Update() {
		// A manned (deactivated) engine takes no orders.
		if (!deactivated) {
			base.Update();
		}
		if (reloading) {
			shootTimer -= Time.deltaTime;
			if (shootTimer <= 0f) {
				shootTimer = 0f;
				reloading = false;
			}
		}
	}

	// fromPlayer[0]: the player's controller invokes reload itself; other shots schedule it here.
	public void shoot(bool[] fromPlayer) {
		// The mechanics are a z-up model: their z turn (the manning player's A and D) swings the
		// barrel, which lies along their -y.
		Transform aim = ballistaMechanics.transform;
		launch(projectilePrefab, aim.position, aim.position - aim.up, projectileSpeed);
		shootTimer = reloadSpeed;
		if (!fromPlayer[0]) {
			Invoke("reload", shootTimer * 0.5f);
		}
	}

	public void reload() {
		reloading = true;
	}
}
