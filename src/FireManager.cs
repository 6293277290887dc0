/*
 * Sets a Player or Enemy that enters this trigger on fire for six seconds, and damages the local
 * player only when the Player tag matched.
 */
using UnityEngine;

public class FireManager : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player") || other.CompareTag("Enemy"))
		{
			Transform f = ((GameObject)GameObject.Instantiate(Resources.Load("FireBurning"))).transform;
			Destroy(f.gameObject, 6f);
			f.transform.parent = other.transform.Find("Character");
			f.transform.localPosition = Vector3.up * 0.5f;
			if (other.CompareTag("Player"))
			{
				PlayerManager.me.ReceiveDamage(Constants.DamageFireToPlayer);
			}
		}
	}
}
