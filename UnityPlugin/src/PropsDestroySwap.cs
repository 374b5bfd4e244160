/*
 * When a rioter hits this object, it spawns swapPrefab at the same pose, plays smoke and the
 * destroy sound, and destroys itself. A non-zero forceImpulse pushes each direct child of the
 * spawned object outward from the old centre, so each child needs a Rigidbody.
 */
using UnityEngine;

public class PropsDestroySwap : MonoBehaviour {


    public GameObject swapPrefab;
    public float forceImpulse;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<CuteRioter>())
        {
            
            GameObject swap = Instantiate(swapPrefab, transform.position, transform.rotation) as GameObject;
            Particle.manager.SimpleSmoke.PlayOneShot(transform.position);
			Sound.Manager.PropDestroy.Play();
            if (forceImpulse != 0)
            {
                foreach (Transform child in swap.transform)
                {
                
                    Vector3 dir;
                        dir = (child.transform.position - transform.position).normalized;

                    child.GetComponent<Rigidbody>().AddForce(dir * forceImpulse, ForceMode.Impulse);
                }
            }

            Destroy(gameObject);
        }
    }

    

}
