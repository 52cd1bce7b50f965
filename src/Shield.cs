using UnityEngine;

/// <summary>
/// A shield, held on the left hand or lying free. A dropped shield is removed later, as a dropped
/// weapon is.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Shield : MonoBehaviour {

    public Vector3 defaultHoldPosition;
    public Vector3 defaultHoldRotation;

    public void pickedUpShield() {
        // Picking a shield up stops it from being removed later.
        CancelInvoke("DestroyShield");
    }

    public void resetShield() {
        transform.SetParent(null);
        Rigidbody body = GetComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.None;
        body.isKinematic = false;
        body.useGravity = true;
        // Removed after 50 to 60 seconds unless this is a custom battle with despawn turned off.
        SceneTimeFix sceneTimeFix = FindObjectOfType<SceneTimeFix>();
        if (sceneTimeFix == null || !sceneTimeFix.IsCustomBattleRuntime || !Settings.noDespawn) {
            Invoke("DestroyShield", Random.Range(50f, 60f));
        }
    }

    void DestroyShield() {
        Destroy(gameObject);
    }
}
