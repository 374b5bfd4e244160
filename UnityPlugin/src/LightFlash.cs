using UnityEngine;

public class LightFlash : MonoBehaviour {
    private Light myLight;

    public float actTimeFlash;
    public float timeFlash= 0.8f;
    public AnimationCurve animFlash;
    private bool firstTimePlaying = true;
    
    // Use this for initialization
    void Start () {
        // Parks the light off to one side until the first Play.
        transform.position = Vector3.right * 10 + Vector3.forward * 10;
        myLight = GetComponent<Light>();
    }
	
	// Update is called once per frame
	void Update () {
        //pour animer le flash il fait avancer le timer si denier flash est passé
        if (firstTimePlaying) actTimeFlash += timeFlash / 2;
        else actTimeFlash += Time.deltaTime;
        // The curve is sampled on 0..1 of the flash duration and scaled to a peak intensity of 8.
        myLight.intensity = animFlash.Evaluate(actTimeFlash / timeFlash) * 8;
        if (actTimeFlash >= timeFlash) firstTimePlaying = false;
    }
    public void Play(Vector3 Pos, Color col)
    {
        if (myLight != null)
            myLight.color = col;
        transform.position = Pos;
        actTimeFlash = 0;
    }
}
