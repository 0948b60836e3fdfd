/*
 * Rotates the camera's object from mouse movement every LateUpdate, turning yaw, pitch or both
 * according to axes. Pitch is kept in an accumulated, clamped value. Speed comes from
 * GameData.sensitivity and direction from GameData.invertMouse. Input is ignored while the player
 * is dead, the cursor is unlocked or input is disabled.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look2")]
public class MouseLook2 : MonoBehaviour
{
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}

	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float rotationY;
	public float sensitivityX = 15f;
	public float sensitivityY = 15f;
	public float minimumX = -360f;
	public float maximumX = 360f;
	public float minimumY = -60f;
	public float maximumY = 60f;
	
	void LateUpdate()
	{
		if ( GameData.player.playerScript.IsDead() ) {
			return;
		}
		
		if ( !Screen.lockCursor || GameData.disableInput) {
			return;
		}
		
		if ( this.axes == RotationAxes.MouseXAndY )
		{
			// Yaw builds on the current angle each frame. Pitch is accumulated in rotationY,
			// clamped to minimumY through maximumY, and applied negated as the x angle.
			float _rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * GameData.sensitivity;
			if ( GameData.invertMouse ) {
				rotationY -= Input.GetAxis("Mouse Y") * GameData.sensitivity;
			}
			else {
				rotationY += Input.GetAxis("Mouse Y") * GameData.sensitivity;	
			}			
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				
			transform.localEulerAngles = new Vector3(-rotationY, _rotationX, 0);
		}
		else if ( this.axes == RotationAxes.MouseX )
		{
			transform.Rotate(0, Input.GetAxis("Mouse X") * GameData.sensitivity, 0);
		}
		else
		{
			if ( GameData.invertMouse ) {
				rotationY -= Input.GetAxis("Mouse Y") * GameData.sensitivity;
			}
			else {
				rotationY += Input.GetAxis("Mouse Y") * GameData.sensitivity;	
			}
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				
			transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
		}
	}
	
	/// <summary>
	/// Sets the stored pitch, so later mouse input carries on from this angle.
	/// </summary>
	public void SetYRotation( float anAngle ) {
		rotationY = anAngle;
		transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
	}
	
	void Start ()
	{
		// Make the rigid body not change rotation
		if ( rigidbody )
			rigidbody.freezeRotation = true;
	}

}
