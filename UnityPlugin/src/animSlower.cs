using UnityEngine;

public class animSlower : MonoBehaviour
{
    public Animation Anim;
    private float time = 0;
    public float AnimSpeed = 1;

	// Use this for initialization
	void Start () {
        Anim.Stop();
	}
	
	// Update is called once per frame
	void Update () {
        time = (time + Time.deltaTime * AnimSpeed) % 1;
        // Snaps the playhead to 41 even frames instead of blending, and drives it manually with
        // the speed held at 0.
        Anim["factoryLoop_EditNoInterpolation"].normalizedTime = Mathf.Floor(time * 41f) / 41f;
        Anim["factoryLoop_EditNoInterpolation"].speed = 0f;
        Anim.Play();
    }
}
