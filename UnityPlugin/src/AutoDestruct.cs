using UnityEngine;

public class AutoDestruct : MonoBehaviour {

	public float timeAutoDestroy = 20;
	public float actTimeAutoDestroy;

	public bool autoDestroyed = false;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		this.actTimeAutoDestroy += Time.deltaTime;
		// The flag stops a second Destroy call while the removal is still pending.
		if (this.actTimeAutoDestroy > this.timeAutoDestroy && this.autoDestroyed == false) {
			this.autoDestroyed = true;
			Object.Destroy(this.gameObject);
		}

	}
}
