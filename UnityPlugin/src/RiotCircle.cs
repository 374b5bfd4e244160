/*
 * Places a set of rioters evenly on a ring of radius 4 around this object, gives each a random
 * placard, and keeps them walking around the ring until one wakes. movingforward drives a
 * repeating cycle. It starts at 2 and drops by 2 per second. The ring turns at 60 degrees per
 * second while the value is above 1. Crossing down to 1 triggers the throw animation and shouts.
 * At 0 the value resets to 3, giving 1 second of walking and 0.5 seconds of pause per cycle.
 */
using UnityEngine;

public class RiotCircle : MonoBehaviour 
{
	public Transform[] myRioters;
	
	private float angle=0;
	private float movingforward=2f;
	bool active=true;
	void Start()
	{
		for (int i = 0; i < myRioters.Length; i++) {
			Vector3 memy=myRioters[i].position;
			// Rioter i sits at i/N of a full turn, so 4 rioters land at 0, 90, 180 and 270
			// degrees, 4 units out, keeping their original height.
			myRioters[i].position=transform.position+Quaternion.Euler((float)i/(float)myRioters.Length*360*Vector3.up)*Vector3.right*4;
			myRioters[i].position=new Vector3(myRioters[i].position.x,memy.y,myRioters[i].position.z);
			Transform sp=(Transform)Instantiate(PlayerController.instance.PancartesPrefabs[Random.Range(0,PlayerController.instance.PancartesPrefabs.Length)]);
			Transform prevpar=myRioters[i];
			sp.parent=prevpar;
		}
	}
	void Update ()
	{
		if(active){
			if(movingforward>1f)
			{
				angle=(angle+Time.deltaTime*60f)%360f;
			}

			float prevmv=movingforward;
			movingforward=Mathf.Max(0f,movingforward-Time.deltaTime*2f);
			if(movingforward==0f){movingforward=3f;}
			// Fires only on the one frame where the value crosses from above 1 to 1 or below.
			if(movingforward<=1f && prevmv>1f)
			{
				for (int i = 0; i < 3; i++) {
					// Volume falls linearly from 1 at the rioter mean point to 0 at 30 units or
					// more away.
					Sound.Manager.riotHoy.LatencyPlay(Random.Range(0.01f,0.05f),Mathf.Clamp01((30f-Vector3.Distance(transform.position,PlayerController.meanPointRioters))/30f));
				}
				foreach (var item in myRioters)
				{
					Animator an=item.transform.FindChild("Graph").GetComponent<Animator>();
					an.SetTrigger("throwTrigger");
					
				}
			
			}

			for (int i = 0; i < myRioters.Length; i++) {
				Vector3 memy=myRioters[i].position;
				Vector3 topos=transform.position+Quaternion.Euler(((float)i/(float)myRioters.Length*360+angle)*Vector3.up)*Vector3.right*4;
				topos=new Vector3(topos.x,memy.y,topos.z);
				myRioters[i].GetComponent<NavMeshAgent>().SetDestination(topos);
				myRioters[i].GetComponent<NavMeshAgent>().speed=3.2f;
				// The first rioter found awake stops the circle for good and sets every rioter's
				// distanceCheckAwoke to 4. Rioters after it get no new destination that frame.
				if(!myRioters[i].GetComponent<SleepMode>().isSleeping)
				{
					active=false;
					for(var k=0;k<myRioters.Length;k++)
					{
						myRioters[k].GetComponent<SleepMode>().distanceCheckAwoke=4;
					}
					break;
				}
			}
		}
		
	}

}
