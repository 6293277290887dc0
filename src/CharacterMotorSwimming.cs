using UnityEngine;

/// <summary>
/// Moves the player while the body is in a fluid block: along inputMoveDirection, rising while
/// inputEmersion is held and slowly sinking otherwise.
/// </summary>
public class CharacterMotorSwimming : MonoBehaviour
{
	[HideInInspector] public bool inputEmersion;
	[HideInInspector] public Vector3 inputMoveDirection;

	public float swimSpeed = 3f;
	public float emersionSpeed = 3f;
	public float sinkSpeed = 1f;

	private CharacterCollider characterCollider;

	private void Awake()
	{
		characterCollider = GetComponent<CharacterCollider>();
	}

	private void FixedUpdate()
	{
		if (!IsInWater())
			return;

		Vector3 motion = inputMoveDirection * swimSpeed;
		motion.y = inputEmersion ? emersionSpeed : -sinkSpeed;
		characterCollider.Move(motion * Time.deltaTime);
	}

	/// <summary>
	/// The body is in water when the block at its centre is a fluid.
	/// </summary>
	public bool IsInWater()
	{
		return IsInFluidBlock(characterCollider.height / 2f);
	}

	/// <summary>
	/// Whether the block levelOffset above the player's position is a fluid.
	/// </summary>
	public bool IsInFluidBlock(float levelOffset = 0f)
	{
		Vector3 p = transform.position + Vector3.up * levelOffset;
		return Map.instance.IsFluid(new Vector3i(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), Mathf.FloorToInt(p.z)));
	}
}
