/*
 * Ties a core child to its parent BossParis: each frame it syncs its "AutoAimable" tag with the
 * open capot and remaining lives, forwards damage to the boss, and removes one life when
 * destroyed.
 */
using UnityEngine;

public class BossParisCore : MonoBehaviour {

	public bool destroyed;
	private BossParis bossParis;
	
	void Start () 
	{
		bossParis = transform.GetComponentInParent<BossParis>();
	}
	
	void Update () 
	{
		if (transform.tag != "AutoAimable" && bossParis.capotOpen && bossParis.lives > 0)
			transform.tag = "AutoAimable";
		else if (transform.tag == "AutoAimable" && !bossParis.capotOpen)
			transform.tag = "Untagged";
	}
	
	public void Damages(int nbDamages)
	{
		bossParis.Damages (nbDamages);
	}
	
	public void DestroyCore()
	{
		// The static flag is shared by every core and cleared by BossParis after timeInvulnerable;
		// destroyed lets each core cost only one life.
		if (!BossParis.invulnerable && !destroyed)
		{
			BossParis.Instance.Hurt ();
			BossParis.invulnerable = true;
			destroyed = true;
			transform.FindChild ("m_boss_lifeBattery").GetComponent<Renderer>().enabled = false;
			transform.tag = "Untagged";
			bossParis.ChangeLife(bossParis.lives - 1);
		}
	}
}
