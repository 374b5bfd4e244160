/*
 * Passes a damage call through to the linked statue's Damage method.
 */
using UnityEngine;

public class StatueHead : MonoBehaviour
{
	public AssaultStatue myStatue;

	public void DamageStatue()
	{
		myStatue.Damage();
	}

}
