/*
 * Egg that spawns a cop when it lands. Start breaks its capsule parts into frozen rigidbodies and
 * spawns the cop inactive on the ground below. Drop releases the egg, and Update animates a
 * one-second fall and roll along curves. On landing, Update activates the cop facing the crowd,
 * registers it in copsActive and scatters the capsule parts as debris. Drop must come after Start,
 * because the landing code uses the cop created there.
 */
using UnityEngine;

public class CopEgg : MonoBehaviour
{
	internal bool Dropped; //if I ve started falling
	
	Vector3 HeightStart; public AnimationCurve BounceCurve; public AnimationCurve RollCurve;
	float FallProgress; 
	Vector3 PlanarAddRoll = Vector3.zero;

	Rigidbody[] CapsPart; //get each capsules so we can enable them
	CuteCop MyDummy; //the cop we ll spawn
	public Transform CopPrefab;  //dummy prefab
	[HideInInspector]public Barrack mySpawnBarrack;
	// Use this for initialization
	void Start ()
	{

		CapsPart = GetComponentsInChildren<Rigidbody> ();
		for (int i = 0; i < CapsPart.Length; i++) {
			CapsPart [i].GetComponent<MeshCollider> ().enabled = false;
			CapsPart [i].useGravity = false;
			CapsPart[i].isKinematic = true;
		}
		// The cop is spawned at ground height, y = 0, and stays inactive until the egg lands.
		Transform C = (Transform) Instantiate (CopPrefab, new Vector3 (transform.position.x, 0, transform.position.z), Quaternion.identity); //instantiate the cop
		MyDummy = C.GetComponent<CuteCop> ();
		//give to dummy the ref to the barrack wich spawned it
		if (mySpawnBarrack) {
			MyDummy.myspawnbarrack=mySpawnBarrack;
		}
		C.gameObject.SetActive (false);
	}

	void Update ()
	{	
		//if dropped
		if (Dropped && FallProgress<1) {
			float OldProg = FallProgress;
			// Progress reaches exactly 1 after one second, and Mathf.Min clamps it there. The
			// landing block below then runs once, because the outer check needs FallProgress < 1.
			FallProgress = Mathf.Min (1f, FallProgress + Time.deltaTime);
			// The height follows BounceCurve from the start height down to 0.5.
			float TX = Mathf.Lerp (HeightStart.y, 0.5f, BounceCurve.Evaluate (FallProgress));
			Vector3 NewPlanarProg = Vector3.Lerp (HeightStart, HeightStart + PlanarAddRoll, RollCurve.Evaluate (FallProgress));
			Vector3 OldPlanarProg = Vector3.Lerp (HeightStart, HeightStart + PlanarAddRoll, RollCurve.Evaluate (OldProg));
			if (OldPlanarProg != NewPlanarProg) {
				// Turning the step 90° about Y gives a horizontal axis at right angles to the
				// motion. The egg rotates 50° per unit travelled, so it appears to roll.
				Vector3 DirRot = Quaternion.Euler (Vector3.up * 90f) * (NewPlanarProg - OldPlanarProg);
				transform.RotateAround (transform.position, DirRot, (NewPlanarProg - OldPlanarProg).magnitude * 50f);
			}
			transform.position = new Vector3 (NewPlanarProg.x, TX, NewPlanarProg.z);
			
			if (FallProgress == 1) {
				//the egg has fallen.. enable dummy !
				MyDummy.transform.position = new Vector3 (transform.position.x, 0f, transform.position.z);
				MyDummy.transform.forward = PlayerController.meanPointRioters - MyDummy.transform.position;
				// Flattens the facing so the cop looks at the crowd without tilting.
				MyDummy.transform.forward = new Vector3 (MyDummy.transform.forward.x, 0, MyDummy.transform.forward.z);
				MyDummy.gameObject.SetActive (true);
				MyDummy.canFlee = false;
				MyDummy.crowdChase = true;
				PlayerController.copsActive.Add (MyDummy);
				MyDummy.characterActive = true;
				for (int i = 0; i < CapsPart.Length; i++) {
					CapsPart[i].GetComponent<MeshCollider> ().enabled = true;
					CapsPart [i].useGravity = true;
					CapsPart[i].isKinematic = false;
					CapsPart[i].velocity = new Vector3(Random.Range(-4f,4f),Random.Range(1f,2f),Random.Range(-4f,4f));
					CapsPart[i].GetComponent<DestructibleStructPart>().CanBeCleaned = true;
				}

				Particle.manager.PopCop.PlayOneShot(transform.position);
			}
		}
	}

	public void Drop (Vector3 DirGo)
	{
		// The roll is 1 unit along the flattened direction, whatever length DirGo has.
		PlanarAddRoll = new Vector3 (DirGo.x, 0f, DirGo.z).normalized * 1f;
		transform.parent = null;
		Dropped = true;
		HeightStart = transform.position;
	}
}
