/*
 * Locks and hides the cursor again on every frame while this component is enabled.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

	void Start () {

	}


	void Update () {
		showInGameCursor();

	}

	void showInGameCursor(){
		
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		
	}
	
	void showDefaultCursor(){
		
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
		
	}
}
