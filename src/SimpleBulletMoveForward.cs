/*
 * Moves a projectile along its forward axis every frame and destroys it after destroyAfter
 * seconds. Hits send "TakeDamage" with a CDamage carrying the damage and the owner, to players or
 * to NPCs depending on damageToPlayer.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CDamage
{
	public float damage;
	public GameObject sender;

	public CDamage(float d, GameObject s = null)
	{
		damage = d;
		sender = s;
	}
}

public class SimpleBulletMoveForward : MonoBehaviour
{
    public float destroyAfter = 3f;
	public float speed = 2f;
	public float damage = 5f;
	public bool damageToPlayer;
	public GameObject owner;

	void Start ()
	{
		StartCoroutine(AutoDestroy());
    }

	void Update ()
	{
		transform.position += transform.forward * speed * Time.deltaTime;
	}

	IEnumerator AutoDestroy ()
	{
		yield return new WaitForSeconds(destroyAfter);
		Destroy(gameObject);
	}

	void OnTriggerEnter (Collider other)
	{
		// The bullet is destroyed when it damages a player or touches the Navigation layer. NPC
		// hits leave it flying, so it can damage several NPCs.
		if (other.CompareTag("Player"))
		{
			if (damageToPlayer)
			{
				other.SendMessage("TakeDamage", new CDamage(damage,owner));
				Destroy(this.gameObject);
			}
		}
		else if (other.CompareTag("NPC") && !damageToPlayer)
		{
			other.SendMessage("TakeDamage", new CDamage(damage, owner));
		}
		else if (other.gameObject.layer == LayerMask.NameToLayer("Navigation"))
		{
			Destroy(this.gameObject);
		}
	}
}
