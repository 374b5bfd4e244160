/*
 * Hands the body to physics when stomped, pushes it along the stomp direction and turns its smoke
 * child to face back the way it came. Later collisions at 1 unit/s or faster shake the camera and
 * play impact sounds. Characters tagged "Character" take 1000 damage, and props marked explosive
 * go off. Start must run before Stomp, because it looks up the Rigidbody and the "PartSmoke"
 * child.
 */
using UnityEngine;
using static Sound;

public class StompableObject : MonoBehaviour
{
	Rigidbody rigidStompable;
	Transform partSmoke;

	public float forceStomped=30.0f;

	void Start ()
	{
		rigidStompable = GetComponent<Rigidbody> ();
		partSmoke = transform.FindChild ("PartSmoke");
	}

	public void Stomp (Vector3 direction)
	{
		rigidStompable.isKinematic = false;
		rigidStompable.AddForce (direction*forceStomped, ForceMode.Impulse);
		AnarCam.instance.Shake (0.3f, 0.8f);
		// The smoke faces opposite the push. The next line then keeps only its yaw, so the smoke
		// stays upright whatever the direction's vertical part.
		partSmoke.rotation = Quaternion.LookRotation (direction*-1.0f);
		partSmoke.rotation=Quaternion.Euler(0,partSmoke.rotation.eulerAngles.y,0);
	}

	void OnCollisionEnter (Collision OtherCollider)
	{
		if (OtherCollider.relativeVelocity.magnitude >= 1.0f) {
			if(OtherCollider.transform.name!="Ring"){
				// Shake strength grows with impact speed and is clamped by Lerp: 1 unit/s gives
				// about 0.13, 15 gives 0.55, and 30 or more gives 1.0.
				AnarCam.instance.Shake (Mathf.Lerp(0.1f,1.0f,OtherCollider.relativeVelocity.magnitude/30.0f), 0.8f);
				Manager.BuildingHit.Play (0.7f, 0.3f);
				Manager.GravelImpact.Play(0.7f, 0.3f);
				CuteCharacters character = OtherCollider.gameObject.GetComponent<CuteCharacters> ();
				if (character) {
					if(OtherCollider.transform.tag=="Character"){
						character.DamagesReceived (1000, null);
					}
				} else {
					Props prop=OtherCollider.gameObject.GetComponent<Props>();
					if(prop && prop.explosive){
						prop.Explose(1);
					}
				}
			}
		}
	}
}
