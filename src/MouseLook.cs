using UnityEngine;

/// <summary>
/// Touch look for the player's camera. lookX turns the player (the root of this transform) and
/// lookY pitches this camera, both in degrees per frame; horseRotationX adds a mount's turn to the
/// player's yaw.
/// </summary>
public class MouseLook : MonoBehaviour
{
	[HideInInspector] public float lookX;
	[HideInInspector] public float lookY;
	[HideInInspector] public float horseRotationX;

	public float minimumY = -80f;
	public float maximumY = 80f;

	private float rotationY;
	private bool isLookEnabled = true;

	private void OnEnable()
	{
		// A mount turned the player itself while this was off, so its pending turn is dropped.
		horseRotationX = 0f;
	}

	private void Update()
	{
		float yaw = horseRotationX;
		horseRotationX = 0f;

		if (isLookEnabled)
		{
			yaw += lookX;
			rotationY = Mathf.Clamp(rotationY + lookY, minimumY, maximumY);
		}

		if (yaw != 0f)
		{
			Transform body = transform.root;
			body.rotation = Quaternion.Euler(0f, body.eulerAngles.y + yaw, 0f);
		}
		transform.localRotation = Quaternion.Euler(-rotationY, 0f, 0f);
	}

	public void EnableLook()
	{
		isLookEnabled = true;
	}

	public void DisableLook()
	{
		isLookEnabled = false;
	}

	/// <summary>
	/// Turns the player to t's heading with the camera level.
	/// </summary>
	public void CorrectLook(Transform t)
	{
		transform.root.rotation = Quaternion.Euler(0f, t.eulerAngles.y, 0f);
		rotationY = 0f;
		horseRotationX = 0f;
		transform.localRotation = Quaternion.identity;
	}

	public void CorrectHorseLook(Transform t)
	{
		CorrectLook(t);
	}
}
