/*
 * A destructible weight that holds the CopSwitch beneath it on every frame. It takes three spaced
 * hits, and on the last one it releases the switch, detaches its particle child and removes
 * itself. Start finds the switch by raycasting 5 units downward from 2 units above the object.
 */
using UnityEngine;

public class ButtonWeight : MonoBehaviour {

	CopSwitch mySwitch;

	int Life = 3;
	
	float shake;

	Transform Graph;

	Vector3 graphmainpos;

	public Transform CamPointOnDestruction;

	// Use this for initialization
	void Start () {
		Graph = transform.GetChild (0);
		graphmainpos = Graph.localPosition;

		//find the Cop Switch
		foreach(RaycastHit H in Physics.RaycastAll(transform.position+new Vector3(0,2,0), -Vector3.up, 5))
		{
			if(H.transform.GetComponent<CopSwitch>())
			{
				mySwitch = H.transform.gameObject.GetComponent<CopSwitch>();
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		if(mySwitch != null)
				mySwitch.TurnedOn = true;

		if (shake > 0) {
			shake = Mathf.Max(0, shake - Time.deltaTime*3);
			Graph.localPosition = graphmainpos + Random.insideUnitSphere*0.3f*shake;
		}
	}

	public void Damage()
	{

		// shake decays by 3 per second, so hits that come within about 0.33 s of the last counted
		// hit are ignored. Life going 3, 2, 1, 0 reports 0.67, 0.33 and then 0 to AutoAimSpec.
		if (shake == 0) {
			Life--;
			GetComponent<AutoAimSpec> ().LifeLeft = Life/3.0f;
			Sound.Manager.BuildingHit.Play( Random.Range(0.8f,1.3f), 0.4f);
			shake = 1.0f;
			if (Life <= 0) {
					Destroy ();
					AnarCam.instance.Shake(0.3f, 0.8f);
			}
		}
	}

	public void Destroy()
	{
		// The particle child is unparented so it is not removed along with this object and can
		// finish playing.
		transform.GetChild(1).GetComponent<ParticleSystem>().Play();
		transform.GetChild(1).GetComponent<ParticleDestroyAfterPlay>().enabled=true;
		transform.GetChild(1).parent = null;

		if(mySwitch != null)
			mySwitch.TurnedOn = false;
		Destroy (gameObject);
		enabled = false; // Update must not hold the switch again before the object is gone

		if(CamPointOnDestruction != null)
			AnarCam.instance.PlayMiniCutscene(new Transform[]{CamPointOnDestruction}, CutSceneTrigger.CutsceneSkippableMode.Skippable, true, false);
	}
}
