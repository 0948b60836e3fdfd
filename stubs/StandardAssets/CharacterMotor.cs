// Stand-in for Unity's Standard Assets (CharacterMotor), the project's modified form with `paused` and `locked`.
// Moves the object's CharacterController each frame from inputMoveDirection and inputJump, with walking speeds,
// acceleration, gravity and jumps, and reads ground contact from CharacterController.Move.
using UnityEngine;

public class CharacterMotor : MonoBehaviour
{
	// Most a fall may speed up to (units per second).
	private const float MaxFallSpeed = 20f;
	// A jump pressed this long before touching the ground still happens on landing (seconds).
	private const float JumpBufferTime = 0.2f;

	public CharacterMotorMovement movement = new CharacterMotorMovement();
	public CharacterMotorJumping jumping = new CharacterMotorJumping();
	public CharacterMotorSliding sliding = new CharacterMotorSliding();

	// Move in FixedUpdate instead of Update.
	public bool useFixedUpdate = true;

	// Wanted walking direction in world space; its length (capped at 1) is the fraction of the top speed.
	public Vector3 inputMoveDirection = Vector3.zero;
	// Jump input; a change from false to true asks for one jump.
	public bool inputJump;

	// Standing on something, from the last move.
	public bool grounded;

	// No movement at all while set (game paused); velocity is kept for afterwards.
	public bool paused;
	// No movement at all while set (cut scenes); velocity is dropped.
	public bool locked;

	private CharacterController pController;
	private bool pJumping;
	private bool pLastInputJump;
	private float pJumpRequestTimer;
	private float pJumpHoldTime;
	private float pJumpSpeed;

	private void Awake()
	{
		// The motor needs a CharacterController (Unity's RequireComponent); one is added when missing.
		pController = GetComponent<CharacterController>();
		if (pController == null)
			pController = gameObject.AddComponent<CharacterController>();
	}

	private void Update()
	{
		if (!useFixedUpdate)
			UpdateMotor(Time.deltaTime);
	}

	private void FixedUpdate()
	{
		if (useFixedUpdate)
			UpdateMotor(Time.fixedDeltaTime);
	}

	public bool IsGrounded()
	{
		return grounded;
	}

	public bool IsJumping()
	{
		return pJumping;
	}

	// Sets the velocity from outside (jetpack); the character leaves the ground.
	public void SetVelocity(Vector3 aVelocity)
	{
		grounded = false;
		movement.velocity = aVelocity;
	}

	private void UpdateMotor(float aDeltaTime)
	{
		if (paused)
			return;

		if (locked)
		{
			movement.velocity = Vector3.zero;
			pJumpRequestTimer = 0f;
			pLastInputJump = inputJump;
			return;
		}

		if (aDeltaTime <= 0f)
			return;

		if (pController == null)
			pController = GetComponent<CharacterController>();
		if (pController == null)
			return;

		Vector3 tVelocity = movement.velocity;

		// Walking: the horizontal velocity goes towards the wanted velocity, at most by the acceleration.
		Vector3 tHorizontal = new Vector3(tVelocity.x, 0f, tVelocity.z);
		Vector3 tChange = DesiredVelocity() - tHorizontal;
		float tMaxChange = (grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration) * aDeltaTime;
		if (tChange.magnitude > tMaxChange)
			tChange = tChange.normalized * tMaxChange;
		tHorizontal += tChange;
		tVelocity.x = tHorizontal.x;
		tVelocity.z = tHorizontal.z;

		// Jump: asked for on the input's rising edge, and kept for a short while in case the ground is still ahead.
		if (inputJump && !pLastInputJump)
			pJumpRequestTimer = JumpBufferTime;
		pLastInputJump = inputJump;

		if (pJumpRequestTimer > 0f && grounded && !pJumping)
		{
			pJumpSpeed = Mathf.Sqrt(2f * Mathf.Max(jumping.baseHeight, 0f) * Mathf.Max(movement.gravity, 0f));
			tVelocity.y = pJumpSpeed;
			pJumping = true;
			pJumpHoldTime = 0f;
			pJumpRequestTimer = 0f;
			grounded = false;
		}
		else
			pJumpRequestTimer -= aDeltaTime;

		// Gravity, except while a held jump is still gaining its extra height.
		float tRiseBefore = tVelocity.y;
		bool tExtraRise = pJumping && inputJump && tVelocity.y > 0f && pJumpSpeed > 0f
			&& pJumpHoldTime < jumping.extraHeight / pJumpSpeed;
		if (pJumping)
			pJumpHoldTime += aDeltaTime;
		if (!tExtraRise)
			tVelocity.y -= movement.gravity * aDeltaTime;
		if (tVelocity.y < -MaxFallSpeed)
			tVelocity.y = -MaxFallSpeed;

		// The vertical move uses the mean of the speeds before and after gravity, so a jump reaches its height.
		Vector3 tMove = tVelocity * aDeltaTime;
		tMove.y = (tRiseBefore + tVelocity.y) * 0.5f * aDeltaTime;

		// When walking on the ground, the move also reaches down as far as it goes sideways (or a step's height),
		// so the character follows slopes (up to 45 degrees) and steps down instead of leaving the ground; if
		// nothing is met there, that part is undone.
		float tStepDown = 0f;
		if (grounded && !pJumping && tVelocity.y <= 0f)
		{
			tStepDown = Mathf.Max(new Vector3(tMove.x, 0f, tMove.z).magnitude, pController.stepOffset);
			tMove.y -= tStepDown;
		}

		Vector3 tStart = transform.position;
		CollisionFlags tFlags = pController.Move(tMove);
		bool tBelow = (tFlags & CollisionFlags.Below) != 0;

		if (!tBelow && tStepDown > 0f)
		{
			// Only the drop beyond the fall of this frame is taken back.
			float tFell = tStart.y - transform.position.y;
			float tFall = Mathf.Max(-(tMove.y + tStepDown), 0f);
			float tUndo = Mathf.Min(tStepDown, tFell - tFall);
			if (tUndo > 0f)
				pController.Move(new Vector3(0f, tUndo, 0f));
		}

		// Blocked by a wall: keep only the sideways speed that was really made.
		if ((tFlags & CollisionFlags.Sides) != 0)
		{
			Vector3 tMoved = transform.position - tStart;
			tVelocity.x = tMoved.x / aDeltaTime;
			tVelocity.z = tMoved.z / aDeltaTime;
		}

		// Head hit a ceiling: stop rising.
		if ((tFlags & CollisionFlags.Above) != 0 && tVelocity.y > 0f)
			tVelocity.y = 0f;

		grounded = tBelow && tVelocity.y <= 0f;
		if (grounded)
		{
			tVelocity.y = 0f;
			pJumping = false;
		}

		movement.velocity = tVelocity;
	}

	// The wanted horizontal velocity: the input direction, its speed limited by the top speeds for going forwards,
	// backwards and sideways relative to the character's facing (an ellipse between them).
	private Vector3 DesiredVelocity()
	{
		Vector3 tDirection = new Vector3(inputMoveDirection.x, 0f, inputMoveDirection.z);
		float tAmount = tDirection.magnitude;
		if (tAmount < 0.0001f)
			return Vector3.zero;

		Vector3 tUnit = tDirection / tAmount;
		tAmount = Mathf.Min(tAmount, 1f);

		Vector3 tForward = transform.forward;
		tForward.y = 0f;
		if (tForward.sqrMagnitude < 0.0001f)
			tForward = Vector3.forward;
		tForward = tForward.normalized;
		Vector3 tRight = new Vector3(tForward.z, 0f, -tForward.x);

		float tAlong = Vector3.Dot(tUnit, tForward);
		float tSide = Vector3.Dot(tUnit, tRight);
		float tAlongMax = tAlong > 0f ? movement.maxForwardSpeed : movement.maxBackwardsSpeed;
		float tSideMax = movement.maxSidewaysSpeed;

		if ((Mathf.Abs(tAlong) > 0.0001f && tAlongMax <= 0f) || (Mathf.Abs(tSide) > 0.0001f && tSideMax <= 0f))
			return Vector3.zero;

		float tA = tAlongMax > 0f ? tAlong / tAlongMax : 0f;
		float tS = tSideMax > 0f ? tSide / tSideMax : 0f;
		float tSpeed = 1f / Mathf.Sqrt(tA * tA + tS * tS);

		return tUnit * (tSpeed * tAmount);
	}

	// A copy made by Instantiate gets its own settings.
	internal override void CopiedFrom(Component source)
	{
		base.CopiedFrom(source);
		movement = movement.Copy();
		jumping = jumping.Copy();
		sliding = sliding.Copy();
		pController = GetComponent<CharacterController>();
	}
}
