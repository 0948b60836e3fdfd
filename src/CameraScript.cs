/*
 * Drives a third-person camera from mouse input. GetInput accumulates yaw x and clamped pitch y,
 * RotateSoldier turns the soldier to that yaw, and CameraMovement places the camera behind and
 * beside the soldier, raising it and pulling it closer when scenery blocks the view. LateUpdate
 * runs that sequence each frame while the cursor is locked and no kill cam is active. Once the
 * player is dead it instead lifts the camera from a stored death position while looking at the
 * player. SetAimPoint then moves the target transform to whatever the view ray hits, so target is
 * both the orientation pivot and the aim point.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class CameraScript : MonoBehaviour {

	public float yMinLimit = -85;
	public float yMaxLimit = 85;
	
	public float normalFOV = 60.0f;
	public float zoomFOV = 30.0f;
	public float lerpSpeed = 8.0f;
	
	public Transform target;
	public Transform soldier;
	
	private float distance = 10.0f;
	/// <summary>
	/// Yaw in degrees, accumulated without wrapping; y is the pitch, kept within
	/// yMinLimit..yMaxLimit by GetInput.
	/// </summary>
	private float x = 0.0f;
	[HideInInspector]
	public float y = 0.0f;
	
	private Transform camTransform;
	private Quaternion rotation;
	private Vector3 position;
	
	private Quaternion originalSoldierRotation;
	
	//Subtle variables
	private Vector3 cPos;
	
	public LayerMask hitLayer;
	
	private float deltaTime = 0.01f;
		
	/// <summary>
	/// Only x and z are read: x scales target.forward and z scales target.right. Start replaces z
	/// with the configured offset's x.
	/// </summary>
	public Vector3 normalDirection = new Vector3(-3.0f, 0.0f, 0.06f);
	public Vector3 aimDirection = new Vector3(-1.0f, 0.0f, 0.7f);
	public Vector3 crouchDirection = new Vector3(-1.0f, 0.0f, 0.3f);
	public Vector3 aimCrouchDirection;
	public float positionLerp = 6.0f;	
	
	public float normalHeight = 1.5f;
	public float crouchHeight = 1.5f;
	public float normalAimHeight = 1.8f;
	public float crouchAimHeight = 1.8f;
	
	public float minHeight = 0.5f;
	public float maxHeight = 1.5f;	
	
	private float targetDistance;
	
	public float normalDistance = 4.5f;
	public float crouchDistance = 2.5f;
	public float normalAimDistance = 1.0f;
	public float crouchAimDistance = 1.0f;
	
	private Vector3 camDir;
	private float targetHeight;
	
	public float minDistance = 0.2f;
	public float maxDistance = 4.5f;
	
	private Vector3 OffsetVector;
	
	[HideInInspector]
	public Texture crosshair;
	
	public void Start(){
		
		//target and soldier needs to be assigned
		if(target == null || soldier == null){
			// Only this component is removed; the return keeps the rest of Start from using the
			// missing transforms.
			Destroy(this);
			
			return;
		}
		
		//Set layermask
		pCastMask = ~((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("Gibs")) | (1 <<LayerMask.NameToLayer("Bullet")) | (1 << LayerMask.NameToLayer("Weapon")));
		
		//Make sure the target object is independent the local object
		target.parent = null;
		
		camTransform = transform;
		
		//Save the initial euler angles
		Vector3 angles=camTransform.eulerAngles;
		// Euler y is yaw and Euler x is pitch, so mouse input continues from the camera's current
		// orientation. The pitch is taken into -180..180, so a slight upward tilt (x just below
		// 360) stays slight.
		x = angles.y;
		y = angles.x > 180 ? angles.x - 360 : angles.x;
		
		camera.fov = Data.Shared["Camera"].d["Default"].d["FoV"].f;
		
		//Save the initial rotation of the soldier for walk/run cycle
		originalSoldierRotation = soldier.rotation;
		
		targetDistance = normalDistance;
		
		crosshair = Resources.Load("Textures/gui_crosshair_machinegun") as Texture;
		
		cPos = soldier.position + new Vector3(0.0f, normalHeight, 0.0f);
		
		OffsetVector = GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Default"].d["Offset"].l);
		
		// Distance, height and sideways shift all come from one configured offset. For example, an
		// offset of (0.5, 1.5, -4) gives normalDistance of about 4.30, normalHeight 1.5 and
		// normalDirection.z 0.5.
		normalDistance = Vector3.Distance(Vector3.zero, OffsetVector);
		minDistance = 0.2f;
		maxDistance = normalDistance;
		
		normalHeight = OffsetVector.y;
		minHeight = 0.0f;
		maxHeight = 1.5f;
		
		normalDirection.z = OffsetVector.x;
	}
	
	/// <summary>
	/// Runs one frame's steps without the cursor-lock, kill-cam or death checks. The order matches
	/// LateUpdate: input, then soldier yaw, then placement.
	/// </summary>
	public void SetBegin(){
		
		GetInput();
		
		RotateSoldier();
		
		CameraMovement();
	}

	
	public void LateUpdate(){
		
		// When this returns early, nothing updates this frame, not even the aim point.
		if(!Screen.lockCursor || GameData.killCamMode) return;
		
		deltaTime = Time.deltaTime;
		
		if(!GameData.player.playerScript.IsDead()){
			GetInput();
			
			RotateSoldier();
			
			CameraMovement();
			
			// Tracks the live camera position each frame until SetDeathPosition latches an
			// explicit one.
			if(!DeathPositionAlreadySet)
				DeathPosition = transform.position;
		}
		else{
			//Set camera 8 metres up
			lerpTimer += Time.deltaTime;
			// The camera reaches 8 m above DeathPosition after one second and stays there. At 0.25
			// s it is 2 m up.
			lerpTimer = Mathf.Clamp(lerpTimer, 0.0f, 1.0f);
			
			transform.position = Vector3.Lerp(DeathPosition, DeathPosition + new Vector3(0.0f, 8.0f, 0.0f), lerpTimer);
			transform.LookAt(GameData.player.playerScript.transform);
		}
		
		SetAimPoint();
	}
		
	/// <summary>
	/// Also syncs yaw x so the next mouse input continues from this rotation; pitch y is left as it
	/// was.
	/// </summary>
	public void SetRotation(Quaternion aRotation){
		transform.rotation = aRotation;
		soldier.rotation = aRotation;
		target.rotation = aRotation;
		x = aRotation.eulerAngles.y;
	}
	
	public void SetPitch(float anAngle){
		y = anAngle;
	}
	
	public Quaternion GetRotation(){
		return soldier.rotation;
	}
	
	/// <summary>
	/// Built from yaw and pitch rather than read from the transform, which carries the LookAt
	/// offset and any shake.
	/// </summary>
	public Quaternion GetCamRotation(){
		return Quaternion.Euler(y, x, 0);
	}
	
	private bool DeathPositionAlreadySet;
	private int pCastMask;
	
	private Vector3 DeathPosition = Vector3.zero;
	private float lerpTimer;
	
	public void CameraMovement(){
				
		// target still holds the rotation set at the end of the previous call, so pitch tilts this
		// direction as well.
		camDir = normalDirection.x * target.forward + normalDirection.z * target.right;
		
		targetHeight = normalHeight;
		targetDistance = normalDistance;
					
		camDir = camDir.normalized;
		
		cPos = soldier.position + new Vector3(0, targetHeight, 0);
		
		RaycastHit hitInfo = new RaycastHit();
		Ray ray = new Ray(cPos, camDir);
				
		// pCastMask skips the Player, Enemy, Gibs, Bullet and Weapon layers. A hit blends the
		// pivot height toward maxHeight. Example: with targetDistance 4.5, minDistance 0.2 and a
		// hit at 2.35, the factor is (2.35 - 0.1 - 0.2) / 4.3 ≈ 0.48, so the height lands about
		// midway.
		if(Physics.Raycast(ray, out hitInfo, targetDistance + 0.2f, pCastMask)){
			float minDist = hitInfo.distance - 0.1f;
			
			minDist -= minDistance;
            minDist /= (targetDistance - minDistance);
			
            targetHeight = Mathf.Lerp(maxHeight, targetHeight, Mathf.Clamp(minDist, 0.0f, 1.0f));
			
			cPos = soldier.position + new Vector3(0, targetHeight, 0);
		}
		
		// Reuses the ray from the first cast, which starts at normal height. The 0.1 margin keeps
		// the camera in front of the surface.
		if(Physics.Raycast(ray, out hitInfo, targetDistance + 0.2f, pCastMask)){
			targetDistance = hitInfo.distance - 0.1f;
		}
		
		float angleBlend = 0.0f;
		// Looking downward pulls the camera in proportionally. For example, y = 35 shortens the
		// distance by 1.5.
		if(y > 0.0f) angleBlend = y * 0.042857144f;
		if(y < 0.0f) angleBlend = 0.0f;
		
		targetDistance -= angleBlend;
		
		
		if(targetDistance < 0.3f)
			targetDistance = 0.3f;
		
		if(Data.cheats && Input.GetKey(KeyCode.Home) && Input.GetKey(KeyCode.End))
			targetDistance = -targetDistance;
		
		//Offset to fix world not stabilizing over doan coordinates
		Vector3 offSet = cPos;
		// The look point is the pivot moved sideways by the camera offset's right component. The
		// camera therefore looks past the soldier instead of at it, keeping the soldier
		// off-centre.
		offSet += target.right * Vector3.Dot( camDir * (targetDistance), target.right );

		if(camTransform != null)
		{
			// Shake moves only the position, by up to 0.2 × intensity, while LookAt still aims at
			// offSet.
			if(GameData.camShakeIntensity <= 0.0f)
				camTransform.position = cPos + camDir*(targetDistance);
			else
				camTransform.position = cPos + camDir*(targetDistance) + Random.onUnitSphere * GameData.camShakeIntensity * 0.2f;
		
			camTransform.LookAt(offSet);
		}
		
		// Set last, so the next call's camDir uses this frame's yaw and pitch.
		target.rotation = Quaternion.Euler(y, x, 0);
	}
	
	//Set aimpoint for player and enemies to aim at
	private void SetAimPoint(){
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit eHit;
	
		// Ignores only the Player and Bullet layers, up to 1000 m. On a miss, target keeps its
		// previous position.
		if(Physics.Raycast(ray, out eHit, 1000f, ~((1 << LayerMask.NameToLayer("Player")) |  (1 << LayerMask.NameToLayer("Bullet")))))
			target.transform.position = eHit.point;
	}
	
	private void GetInput(){
		if(GameData.disableInput)return;
		x += Input.GetAxisRaw("Mouse X") * Data.Shared["Camera"].d["Sensitivity"].f;
		
		if(GameData.invertMouse) y += Input.GetAxisRaw("Mouse Y") * Data.Shared["Camera"].d["Sensitivity"].f;
		else y -= Input.GetAxisRaw("Mouse Y") * Data.Shared["Camera"].d["Sensitivity"].f;
		
		y = ClampAngle(y, yMinLimit, yMaxLimit);
	}
	
	private void RotateSoldier(){		
		soldier.rotation = Quaternion.Euler(0, x, 0);

	}
		
	/// <summary>
	/// Wraps by 360 once, then clamps; for example, 100 with limits ±85 becomes 85.
	/// </summary>
	private float ClampAngle(float angle, float min, float max) {
		if (angle < -360)angle += 360;
		if (angle > 360)angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}		
	
	public void SetDeathPosition(Vector3 aPosition){
		DeathPositionAlreadySet = true;
		// The (2, 0, 2) shift is in world space. The latch stops live frames from overwriting this
		// position.
		DeathPosition = aPosition + new Vector3(2.0f, 0.0f, 2.0f);
	}

}
