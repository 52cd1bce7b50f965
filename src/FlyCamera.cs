/*
 * Free-fly camera: holding the right mouse button turns it, and the movement keys fly it along its
 * own axes, with Shift for fast and Control for slow.
 */
using UnityEngine;

public class FlyCamera : MonoBehaviour {

	const float cameraSensitivity = 90;
	const float climbSpeed = 4.0f;
	const float normalMoveSpeed = 10.0f;
	const float slowMoveFactor = 0.5f;
	const float fastMoveFactor = 5;
	/// <summary>
	/// Fixed step of one sixtieth of a second, used in place of the frame time, so each frame moves
	/// the same amount: at normal speed, 10 × 1/60 ≈ 0.167 units per frame.
	/// </summary>
	const float targetDeltaTime = 0.016666668f;
	float rotX = 0.0f;
	float rotY = 0.0f;
	
	void Start () 
	{

	}
	
	void Update () 
	{
		
		if (Input.GetKey(KeyCode.Mouse1))
		{
			rotX += Input.GetAxis("Mouse X") * cameraSensitivity * targetDeltaTime;
			rotY += Input.GetAxis("Mouse Y") * cameraSensitivity * targetDeltaTime;
			// Pitch is held between -90 and 90 degrees.
			rotY = Mathf.Clamp(rotY, -90, 90);
		}
		
		// Rotation is rebuilt each frame from the stored yaw and pitch: yaw about world up first,
		// then pitch about the turned left axis.
		transform.localRotation = Quaternion.AngleAxis(rotX, Vector3.up);
		transform.localRotation *= Quaternion.AngleAxis(rotY, Vector3.left);
		
		float moveSpeed = normalMoveSpeed;

        // Shift is checked first, so it wins when both modifiers are held.
        if (Input.GetKey(KeyCode.LeftShift)) {moveSpeed *= fastMoveFactor;} 
		else if (Input.GetKey(KeyCode.LeftControl)){moveSpeed *= slowMoveFactor;}
		gameObject.transform.position += transform.forward * moveSpeed * Input.GetAxisRaw("Vertical") * targetDeltaTime;
		gameObject.transform.position += transform.right * moveSpeed * Input.GetAxisRaw("Horizontal") * targetDeltaTime;
		
		// Climbing ignores the speed modifiers.
		if (Input.GetKey(Controls.cameraUpKey))
		{
			gameObject.transform.position += transform.up * climbSpeed * targetDeltaTime;
		}
		
		if (Input.GetKey(Controls.cameraDownKey))
		{
			gameObject.transform.position -= transform.up * climbSpeed * targetDeltaTime;
		}
	}
}
