using UnityEngine;

/// <summary>
/// Marks a character as a unit of a side; the unit managers pair units of different types.
/// </summary>
public class Unit : MonoBehaviour {

	public enum UnitType {
		Blue,
		Red,
		Player
	}

	public UnitType unitType;
}
