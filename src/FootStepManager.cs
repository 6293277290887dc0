/*
 * Plays footstep sounds at a rate that follows movement input. Each frame the larger input axis
 * advances a phase timer, and every wrap plays a random step clip at the camera, but only when
 * grounded and not in fluid.
 */
using UnityEngine;
using Utility = Mivalix.HammerTeam.Utility;

public class FootStepManager : MonoBehaviour
{
	public AudioClip[] stepClips;

	private Transform cameraTransform;
	private CharacterInputController inputController;
	private CharacterMotor characterMotor;
	private CharacterMotorSwimming characterMotorSwimming;
	private AudioClip footStepClip;
	private float inputSpeed;
	private float timer;
	private float walkSpeed = 20;

	private void Start()
	{
		cameraTransform = Camera.main.transform;
		inputController = GetComponent<CharacterInputController>();
		characterMotor = GetComponent<CharacterMotor>();
		characterMotorSwimming = GetComponent<CharacterMotorSwimming>();
	}

	private void Update()
	{
		if (Mathf.Abs(inputController.moveY) > Mathf.Abs(inputController.moveX)) {
			// Both branches take the absolute value, so inputSpeed ends up between 0 and 1.
			inputSpeed = Mathf.Clamp(Mathf.Abs(inputController.moveY), -1, 1);
		} else {
			inputSpeed = Mathf.Clamp(Mathf.Abs(inputController.moveX), -1, 1);
		}
		// At full input the timer gains 20 per second and wraps past 6.283 about every 0.31 s,
		// roughly three steps a second; half input halves that rate.
		timer += inputSpeed * walkSpeed * Time.deltaTime;
		if (timer > 6.28318548f) {
			timer -= 6.28318548f;
			PlayFootstepSFX();
		}
	}

	public void PlayFootstepSFX()
	{
		if (this.enabled && characterMotor.IsGrounded() && !characterMotorSwimming.IsInFluidBlock())
		{
			footStepClip = stepClips[Random.Range(0, stepClips.Length)];
			// Skips empty entries in stepClips through Unity's object-to-bool conversion.
			if ((bool)footStepClip) {
				Utility.PlayClipAtPoint(footStepClip, cameraTransform.position, 1f);
			}
		}
	}
}
