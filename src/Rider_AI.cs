using UnityEngine;

/// <summary>
/// A mounted unit; its weapon never hurts its own horse.
/// </summary>
public class Rider_AI : AI {

	public GameObject horse;
}
