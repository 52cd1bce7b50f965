using UnityEngine;

/// <summary>
/// The body of a character: the hand that holds weapons, cut-off parts, blood, and the ragdoll
/// that a dead character becomes.
/// </summary>
public class CharacterBodyParts : MonoBehaviour {

    public GameObject rightHand;
    public GameObject bloodSplashPrefab;

    /// <summary>
    /// Removing the Unit, AI, movement controller and Animator is what the rest of the game reads
    /// as a death (health, unit managers, respawns, arena and HUD).
    /// </summary>
    public void createCompleteRagdoll() {
        destroyComponent(GetComponent<Unit>());
        destroyComponent(GetComponent<AI>());
        destroyComponent(GetComponent<CharacterMovementController>());
        destroyComponent(GetComponent<Animator>());
    }

    void destroyComponent(Component component) {
        if (component != null) {
            Destroy(component);
        }
    }

    /// <summary>
    /// With dismemberment on, the part comes off the body and falls on its own. The root stays.
    /// </summary>
    public void destroyBodyPart(GameObject part) {
        if (!Settings.dismemberment || part.transform == transform) {
            return;
        }
        part.transform.SetParent(null);
        if (part.GetComponent<Rigidbody>() == null) {
            part.AddComponent<Rigidbody>();
        }
    }

    /// <summary>
    /// With blood on, a splash is attached to the part at a point in its local space.
    /// </summary>
    public void createBloodSplash(GameObject part, Vector3 localPoint) {
        if (!Settings.blood || bloodSplashPrefab == null) {
            return;
        }
        GameObject splash = Instantiate(bloodSplashPrefab);
        splash.transform.SetParent(part.transform);
        splash.transform.localPosition = localPoint;
    }
}
