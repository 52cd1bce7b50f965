/*
 * Mirrors the unit manager's blue and red unit counts into two text fields every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStatePanel : MonoBehaviour {

	UnitManager unitManager;
	public Text blueAmountText;
	public Text redAmountText;

	void Start () {
		// Requires an object named UnitManager to exist when Start runs.
		unitManager = GameObject.Find("UnitManager").GetComponent<UnitManager>();
	}


	void Update () {
		blueAmountText.text = unitManager.blueUnitsAmount.ToString();
		redAmountText.text = unitManager.redUnitsAmount.ToString();
	}
}
