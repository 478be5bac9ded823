using UnityEngine;

namespace TrueBullet {

/// <summary>
/// First-person look: yaw about world up, pitch about local x, optional pitch limits, WASD move and
/// right-button zoom.
/// </summary>
public class SimpleMouseLook_True : MonoBehaviour 
{
	[SerializeField]
	private Vector2 mouseSensitivity = new Vector2(1.0f, 0.8f); //horizontal vertical sensitivity
	[SerializeField]
	private Vector2 rotationLimitsY = new Vector2(-80.0f, 80.0f); //head motion angle limiter
	[SerializeField]
	private Vector2 moveVelocity = new Vector2(10.0f, 10.0f); //forward and sideways movement velocity
	private Vector2 currentMouseSensitivity;
	[SerializeField]
	private float zoom = 0.25f; //camera zoom
	[SerializeField]
	private float mouseZoomSensRatio = 0.5f; //mouse sens during zoom
	[SerializeField]
	private bool lockElevation = true; //head elevation dependence in WASD

	private Camera headCamera;
	
	void Awake () 
	{
		headCamera = transform.GetComponent<Camera>();
		currentMouseSensitivity = mouseSensitivity;
	}

	void Update() 
	{
		// Zero sensitivity switches off mouse look entirely.
		if(mouseSensitivity != Vector2.zero) //in the game mouse is sometimes unwanted
		{
			float mouseMoveHorizontal = Input.GetAxisRaw("Mouse X")*currentMouseSensitivity.x; //horizontal mouse move
			float mouseMoveVertical = Input.GetAxisRaw("Mouse Y")*currentMouseSensitivity.y; //vertical mouse move		
			transform.Rotate(-mouseMoveVertical*Vector3.right); //pitch about local x axis
			// Zero limits allow free rotation. Yaw flips sign when upside down so horizontal
			// motion still feels natural.
			if(rotationLimitsY == Vector2.zero) //head is not limited at all
				transform.Rotate(mouseMoveHorizontal*Vector3.up*Mathf.Sign(Vector3.Dot(transform.up, Vector3.up)), Space.World); //gimbal lock transform.forward not allowed pointing along k-vector (Vector3.up).
			else
			{
				transform.Rotate(mouseMoveHorizontal*Vector3.up, Space.World); //rotate always about gravity
				float cosTheta = Vector3.Dot(transform.forward, Vector3.up);
				// Angle of the local up from world up: 0 is level, 90 is looking straight up or
				// down.
				float theta = Vector3.Angle(transform.up, Vector3.up); //degrees, 0 <= theta <= 180
				// Looking upward past the limit is clamped back toward the horizon by the limit
				// angle.
				if(theta > -rotationLimitsY.x && cosTheta < 0) //trying to turn head above rotationLimitY.x
					transform.rotation = Quaternion.RotateTowards(Quaternion.LookRotation((transform.up - Vector3.Dot(transform.up, Vector3.up)*Vector3.up), Vector3.up), transform.rotation, -rotationLimitsY.x); //new heading (up) needs to have zero dot product with transform.forwards k-vector => forward going back up
				if(theta > rotationLimitsY.y && cosTheta > 0) //trying to turn head below rotationLimitY.y
					transform.rotation = Quaternion.RotateTowards(Quaternion.LookRotation((-transform.up - Vector3.Dot(-transform.up, Vector3.up)*Vector3.up), Vector3.up), transform.rotation, rotationLimitsY.y); //negative down, but still zero dot product dot with Vector3.up
				// Rebuilds rotation from forward to remove any roll piled up by the rotations.
				transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up*Mathf.Sign(Vector3.Dot(transform.up, Vector3.up))); //Only vertical rotation is changed here
			}
		}

		if(moveVelocity != Vector2.zero)
		{
			// Strafe uses moveVelocity.y and forward uses .x, opposite to the field's comment
			// order.
			transform.Translate(Vector3.right*Input.GetAxis("Horizontal")*Time.deltaTime*moveVelocity.y); //strafe
			if(lockElevation)
			transform.Translate((transform.forward.x*Vector3.right + transform.forward.z*Vector3.forward).normalized * Input.GetAxis("Vertical") * Time.deltaTime * moveVelocity.x, Space.World); //move in the horizontal plane only
			else
			transform.Translate(Vector3.forward*Input.GetAxis("Vertical")*Time.deltaTime*moveVelocity.x); //game object velocity always along head
		}

		if(!headCamera)
			return;
		if(Input.GetButtonDown("Fire2")) 
		{ 
			// A zoom of 0.25 gives a 15° field of view; the release always sets 60°, not the
			// camera's first value.
			headCamera.fieldOfView = 60.0f*zoom;
			currentMouseSensitivity = mouseSensitivity*mouseZoomSensRatio;
		}
		if(Input.GetButtonUp("Fire2")) 
		{ 
			headCamera.fieldOfView = 60.0f;
			currentMouseSensitivity = mouseSensitivity;
		}
	}
}
}
