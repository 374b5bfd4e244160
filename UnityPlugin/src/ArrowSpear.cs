/*
 * Reacts to the arrow's trigger contacts by speed: above 5 against a Building it plays two impact
 * sounds, and above 10 against a Character it gives that character's NavMeshAgent the arrow's
 * velocity and deals 50 damage.
 */
using UnityEngine;

public class ArrowSpear : MonoBehaviour {

    public Rigidbody myBody;

	public void OnTriggerEnter( Collider col )
    {
        if (col.tag == "Building")
        {
            if (myBody.velocity.magnitude > 5)
            {
                Sound.Manager.PropImpact.Play(transform.position);
                Sound.Manager.GravelImpact.Play(transform.position);
            }
        }
        if (myBody.velocity.magnitude > 10f && col.tag == "Character")
        {
            CuteCharacters cute = col.GetComponent<CuteCharacters>();
            if (cute != null)
            {
                UnityEngine.NavMeshAgent agent = cute.GetComponent<UnityEngine.NavMeshAgent>();
                agent.velocity = myBody.velocity;
                // Damage is credited to the first active rioter when one exists, otherwise to the
                // arrow itself.
                if (PlayerController.riotersActive.Count > 0)
                {
                    cute.DamagesReceived(50, PlayerController.riotersActive[0].gameObject);
                }
                else
                {
                    cute.DamagesReceived(50, this.gameObject);
                }

            }
        }
    }

}
