using UnityEngine;

/// <summary>
/// Walks the player along inputMoveDirection with gravity and jumps, colliding with the map through
/// the CharacterCollider. On a horse it runs and jumps higher; on a dragon it flies along the
/// heading without gravity.
/// </summary>
public class CharacterMotor : MonoBehaviour
{
	[HideInInspector] public bool inputJump;
	[HideInInspector] public bool holdingInputJump;
	[HideInInspector] public Vector3 inputMoveDirection;

	public float gravity = 20f;

	private CharacterCollider characterCollider;
	private PlayerManager player;
	private float verticalSpeed;
	private bool grounded;
	private bool jumping;
	private bool feetInFluid;

	private void Awake()
	{
		characterCollider = GetComponent<CharacterCollider>();
		player = GetComponent<PlayerManager>();
	}

	private void OnEnable()
	{
		// Speed gathered before a pause, a swim or a respawn is dropped.
		verticalSpeed = 0f;
		jumping = false;
	}

	private void FixedUpdate()
	{
		float dt = Time.deltaTime;
		Vector3 feet = transform.position + Vector3.up * 0.1f;
		feetInFluid = Map.instance.IsFluid(new Vector3i(Mathf.FloorToInt(feet.x), Mathf.FloorToInt(feet.y), Mathf.FloorToInt(feet.z)));

		Vector3 move = inputMoveDirection;
		Vector3 motion;

		if (player.isRidingDragon)
		{
			verticalSpeed = 0f;
			motion = move * Constants.DragonFlySpeed * dt;
		}
		else
		{
			float speed = Constants.BaseMoveSpeed;
			float jumpHeight = Constants.JumpHeight;
			if (player.isRidingHorse)
			{
				speed = Constants.HorseMoveSpeed;
				jumpHeight = Constants.HorseJumpHeight;
			}

			if (inputJump && CanJump())
			{
				verticalSpeed = Mathf.Sqrt(2f * gravity * jumpHeight);
				jumping = true;
				grounded = false;
			}

			// A jump reaches its full height only while the button is held; letting go ends the climb sooner.
			verticalSpeed -= gravity * ((verticalSpeed > 0f && !holdingInputJump) ? 2f : 1f) * dt;

			move.y = 0f;
			motion = move * speed * dt;
			motion.y = verticalSpeed * dt;
		}

		Vector3 moved = characterCollider.Move(motion);

		bool stopped = Mathf.Abs(moved.y - motion.y) > 0.0001f;
		if (motion.y < 0f)
			grounded = stopped;
		else if (motion.y > 0f)
			grounded = false;

		if (stopped)
			verticalSpeed = 0f;
		if (grounded)
			jumping = false;
	}

	public bool IsGrounded()
	{
		return grounded;
	}

	/// <summary>
	/// True on the ground, or with the feet still in water after swimming up, so a swimmer can jump
	/// out onto the bank. Not again until the jump has landed.
	/// </summary>
	public bool CanJump()
	{
		return (grounded || feetInFluid) && !jumping;
	}
}
