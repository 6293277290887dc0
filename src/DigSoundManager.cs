/*
 * Picks a dig or break sound from a block's name and plays it at a world position through the
 * shared utility clip player. Awake publishes the instance in the static field so other objects
 * can play sounds through it. Dig and break lookups use parallel clip arrays indexed by block
 * group, with 0 as the default group, and catapult hits replace the break choice with the sixth
 * break clip. currentClip is scratch state overwritten on each call.
 */
using UnityEngine;
using Utility = Mivalix.HammerTeam.Utility;

public class DigSoundManager : MonoBehaviour
{
	//instance used for playing local object sounds
	public static DigSoundManager me;
	
	private CharacterInputController inputController;
	public AudioClip[] digClips;
	public AudioClip[] breakClips;

	private Transform myTransform;
	private float digTimer = 0;
	private AudioClip currentClip;

	void Awake()
	{
		me = this;
		myTransform = transform;
	}

	void Start()
	{
		inputController = GetComponent<CharacterInputController>();
	}

	/// <summary>
	/// Wood maps to index 4, leaves to 1, stone-like blocks to 2, castle walls to 3 and any other
	/// name to 0, so digClips needs at least five entries.
	/// </summary>
	public void PlayDigSFX(string name)
	{
		switch (name) {
			case "Dark Wood":
			case "Light Wood":
			case "Birch Wood":
			case "Spruce Wood":
				currentClip = digClips[4];
				break;
			case "Red Leaf":
			case "Green Leaf":
			case "Yellow Leaf":
			case "Birch Leaf":
			case "Spruce Leaf":
			case "Pink Leaf":
				currentClip = digClips[1];
				break;
			case "Unbreakable":
			case "Ammo":
			case "Rock":
				currentClip = digClips[2];
				break;
			case "CastleWall":
			case "CastleWallLeft":
			case "CastleWallRight":
			case "CastleWallCrown":
				currentClip = digClips[3];
				break;
        	default:
				currentClip = digClips[0];
				break;

		}

		// Unity's implicit bool check skips playback when the chosen array slot holds no clip.
		if (currentClip) PlayClip(currentClip, myTransform.position);
	}

	public void PlayBreakSFX(string name)
	{
		PlayBreakSFX(name, myTransform.position);
	}

	/// <summary>
	/// Plays at the given position rather than this object's, and always ends up with breakClips[5]
	/// whatever the name.
	/// </summary>
	public void PlayCatapultSFX(string name, Vector3 position)
	{
		PlayBreakSFX(name, position, true);
	}

	/// <summary>
	/// Unlike the dig table, Unbreakable falls to the default index 0 here. When isCatapult is true
	/// the name lookup still runs but its result is replaced by breakClips[5], so breakClips needs
	/// six entries.
	/// </summary>
	private void PlayBreakSFX(string name, Vector3 position, bool isCatapult = false)
	{
		switch (name) {
			case "Dark Wood":
			case "Light Wood":
			case "Birch Wood":
			case "Spruce Wood":
				currentClip = breakClips[4];
				break;
			case "Red Leaf":
			case "Green Leaf":
			case "Yellow Leaf":
			case "Birch Leaf":
			case "Spruce Leaf":
			case "Pink Leaf":
				currentClip = breakClips[1];
				break;
			case "Ammo":
			case "Rock":
				currentClip = breakClips[2];
				break;

			case "CastleWall":
			case "CastleWallLeft":
			case "CastleWallRight":
			case "CastleWallCrown":
				currentClip = breakClips[3];
				break;
			default:
				currentClip = breakClips[0];
				break;
				
		}

		if (isCatapult) {
			currentClip = breakClips[5];
		}
		
		if (currentClip) PlayClip(currentClip, position);
	}
 
	private void PlayClip(AudioClip clip, Vector3 position)
	{
		Utility.PlayClipAtPoint(clip, position, 1.0f);
	}
}
