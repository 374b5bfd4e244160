/*
 * Hides a cop inside a prop until an awake rioter or a stompable object touches it. Start parks
 * the cop 1000 units below, deactivates it and keeps the prop kinematic. Reveal restores the cop
 * to its starting position and throws the prop upward. On the next Update, the cop's jump trigger
 * and chase are set, then the sphere collider and this component are removed.
 */
using UnityEngine;

public class HideInProp : MonoBehaviour
{
	private CuteCop cuteCop;

	public GameObject copHidden;

	private Rigidbody propRigidbody;

	private bool toBeActivated;

	private Vector3 basePosition;

	private void Start()
	{
		cuteCop = copHidden.GetComponent<CuteCop>();
		basePosition = copHidden.transform.position;
		copHidden.transform.position = new Vector3(base.transform.position.x, base.transform.position.y - 1000f, base.transform.position.z);
		copHidden.SetActive(false);
		propRigidbody = GetComponent<Rigidbody>();
		propRigidbody.isKinematic = true;
	}

	private void Update()
	{
		if (toBeActivated)
		{
			cuteCop.animator.SetTrigger("joyjumpTrigger");
			cuteCop.crowdChase = true;
			Destroy(GetComponent<SphereCollider>());
			Destroy(this);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<CuteRioter>())
		{
			if (!other.GetComponent<SleepMode>().isSleeping)
			{
				Reveal();
			}
			return;
		}

		if (other.GetComponent<StompableObject>())
		{
			Reveal();
		}
	}

	public void Reveal()
	{
		propRigidbody.isKinematic = false;
		Particle.manager.SmokeNinjaEnd.PlayOneShot(base.transform.position);
		copHidden.transform.position = basePosition;
		copHidden.SetActive(true);
		propRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		propRigidbody.AddForce(new Vector3(0f, 20f, 0f), ForceMode.Impulse);
		toBeActivated = true;
	}
}
