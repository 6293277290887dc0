/*
 * Moves a fired projectile each frame once Instantiate has run, adding gravity to its launch
 * velocity so it flies in an arc. A short ray ahead of it against the voxel map destroys it on a
 * block hit. Touching an Enemy-tagged collider also destroys it, as does outliving its lifetime.
 * Only the copy created with ownedByMe set damages the map or players, so copies spawned for other
 * clients just fly and vanish.
 */
using UnityEngine;

public class ProjectileAmmoManager : MonoBehaviour
{
	public ProjectileAmmoType ammoType;
	public bool reverse;
	private float timeInstantiated;
	private Transform myTransform;
	private AudioSource source;
	private byte damage;
	private Team team;
	private bool instantiated = false;
	private bool ownedByMe = true;

	//for gravity
	private Vector3 vx = Vector3.zero;
	private Vector3 vy = Vector3.zero;
	private Vector3 gravity = new Vector3(0, Constants.ProjectileAmmoGravity, 0);

	/// <summary>
	/// vx stays fixed at direction times speed while vy starts at zero and grows by gravity each
	/// frame. For example, at speed 15 the shot drops at 5 units per second after one second.
	/// </summary>
	public void Instantiate(Vector3 direction, float projectileSpeed, bool ownedByMe, Team team = Team.None)
	{
		this.team = team;
		this.source = GetComponent<AudioSource>();
		this.vx = direction * projectileSpeed;
		this.instantiated = true;
		this.timeInstantiated = Time.time;
		this.ownedByMe = ownedByMe;
		this.myTransform = transform;

		//used for ballista and catapult shot sounds
		if((this.ammoType == ProjectileAmmoType.BallistaAmmo) || (this.ammoType == ProjectileAmmoType.CatapultAmmo))
		{
			this.source.Play();
		}
	}

	private void Update()
	{
		// Update does nothing until Instantiate sets this flag, so a projectile placed in a scene
		// without that call never moves.
		if(this.instantiated)
		{
			//gravity control
			this.vy += this.gravity * Time.deltaTime;
			transform.position += (vx + vy) * Time.deltaTime;

			// reverse flips only the model; the hit probe below looks along the flight.
			transform.forward = ((vx + vy).normalized) * (reverse ? -1 : 1);

			Vector3i punchPosition;
			Vector3i blockPosition;
			// The probe reaches only 0.5 units along the current velocity, so a fast shot covering
			// more than that per frame can pass a thin block.
			if(MapRayIntersection.Raycast(Map.instance, new Ray(this.myTransform.position, (vx + vy).normalized), 0.5f, out punchPosition, out blockPosition))
			{
				//punchPosition is empty space, and blockPosition is the block to punch
				//do something, then destroy self
				if(this.ownedByMe)
				{
					Map.instance.ApplyDamage(punchPosition, this.ammoType, true);
				}

				Destroy(this.gameObject);
			}

			if(this.ammoType == ProjectileAmmoType.DragonFire)
			{
				this.DoDragonFireCheck();
			}
			else
			{
				this.DoInfinityCheck();
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		//give damage
		if(this.instantiated && this.ownedByMe && other.CompareTag("Enemy"))
		{
			NetworkManager netWorkManager = other.GetComponent<NetworkManager>();

			if(netWorkManager != null)
			{
				// DragonFire and any other unlisted type leave damage unchanged, which starts at
				// zero.
				switch(this.ammoType)
				{
					case ProjectileAmmoType.BallistaAmmo:
						this.damage = Constants.DamageBallistaToPlayer;
						break;
					
					case ProjectileAmmoType.CatapultAmmo:
						this.damage = Constants.DamageCatapultToPlayer;
						break;
					
					case ProjectileAmmoType.Arrow:
						this.damage = Constants.DamageArrowToPlayer;
						break;
					
					case ProjectileAmmoType.Fire:
						this.damage = Constants.DamageFireToPlayer;
						break;
				}

				// Team.None hurts any enemy; otherwise players on the shooter's team are skipped.
				if((this.team == Team.None) || (netWorkManager.networkTeam != this.team))
				{
					PlayerManager.me.GiveDamage(netWorkManager.photonView.owner, this.damage, false);
				}
			}

			// The projectile is removed on any Enemy contact, even when no NetworkManager is found
			// or the target shares its team.
			Destroy(this.gameObject);
		}
	}

	private void DoInfinityCheck()
	{
		// Non-fire projectiles live at most 10 seconds.
		if(Time.time - this.timeInstantiated > 10f)
		{
			Destroy(this.gameObject);
		}
	}

	private void DoDragonFireCheck()
	{
		if(Time.time - this.timeInstantiated > Constants.DragonFireDuration)
		{
			Destroy(this.gameObject);
		}
	}
}
