/*
 * Cycles a light show through a list of steps while playing. Each step sets four light intensities
 * and a color on a shared material and an optional point light, and lasts time seconds scaled by
 * timeMultiplicator. Entering a step can fire a ConcertMain jump and play particle systems, and
 * steps with a transitionDuration blend in from the previous step. Although marked to run in the
 * editor, it only acts in play mode. StopPeignoirTech blacks everything out and halts the cycle.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PeignoirTech : MonoBehaviour {

    [System.Serializable]
    public class PTStep
    {
         [Range(0, 1)]
        public float    light1 = 0;
         [Range(0, 1)]
        public float     light2 = 0;
         [Range(0, 1)]
        public float     light3 = 0;
         [Range(0, 1)]
        public float     light4 = 0;
        public float transitionDuration = 0;
         public Color color = Color.white;
        
        public float time = 1.5f;
        public ParticleSystem[] particlesToLaunch;
        public bool everyoneJump;
    }
    public bool playing=true;
    public Material material;

    public PTStep[] steps;
    int curIndex = 0;
    float actTime = 0;


    public Light pointLight;
    public float timeMultiplicator = 1;
    void Start()
    {

        if (Application.isPlaying)
        {
            UpdateMaterial();

        }
    }


	void Update () {

        if (Application.isPlaying)
        {
            // Time and steps
            if (playing)
            {
                actTime += Time.deltaTime * timeMultiplicator;

                // Transition steps refresh the material every frame so the blend advances; other
                // steps refresh only on a step change.
                if (steps[curIndex].transitionDuration > 0)
                {
                    UpdateMaterial();
                }

                if (actTime > steps[curIndex].time)
                {

                    // actTime resets before UpdateMaterial so a new step's blend starts from the
                    // previous step's values; the index wraps to 0 after the last step.
                    actTime = 0;
                    curIndex++;

                    if (curIndex >= steps.Length)
                        curIndex = 0;


                    // Jumps and particles fire only on entering a step, so step 0 never triggers
                    // them at startup.
                    if (steps[curIndex].everyoneJump)
                    {
                        GetComponent<ConcertMain>().EveryoneJump();
                    }

                    if (steps[curIndex].particlesToLaunch.Length>0)
                    {
                        foreach(ParticleSystem ps in steps[curIndex].particlesToLaunch)
                        {
                            ps.Play();
                        }
                    }

                    UpdateMaterial();
                }
            }
        }
	    
	}

    public void UpdateMaterial()
    {
        float l1 = steps[curIndex].light1;
        float l2 = steps[curIndex].light2;
        float l3 = steps[curIndex].light3;
        float l4 = steps[curIndex].light4;
        Color color = steps[curIndex].color;

        if (steps[curIndex].transitionDuration > 0)
        {
            int beforeIndex = curIndex - 1;
            // Wraps around, so step 0 blends from the last step.
            if (beforeIndex < 0) beforeIndex = steps.Length - 1;

            // Lerp clamps the ratio, so the values hold at this step's own once actTime passes
            // transitionDuration; for example, 0.25 s into a 0.5 s transition gives the midpoint.
            float ratio = actTime / steps[curIndex].transitionDuration;
            l1 = Mathf.Lerp(steps[beforeIndex].light1, l1, ratio);
            l2 = Mathf.Lerp(steps[beforeIndex].light2, l2, ratio);
            l3 = Mathf.Lerp(steps[beforeIndex].light3, l3, ratio);
            l4 = Mathf.Lerp(steps[beforeIndex].light4, l4, ratio);
            color = Color.Lerp(steps[beforeIndex].color, color, ratio);
        }

        material.SetFloat("_light1",l1);
        material.SetFloat("_light2", l2);
        material.SetFloat("_light3", l3);
        material.SetFloat("_light4", l4);
        material.SetColor("_MainColor", color);

        if(pointLight!=null)
            pointLight.color = color;
    }

    public void StopPeignoirTech()
    {
        // Setting playing back to true resumes the cycle from the current step.
        playing = false;
        material.SetFloat("_light1", 0);
        material.SetFloat("_light2", 0);
        material.SetFloat("_light3", 0);
        material.SetFloat("_light4", 0);
        material.SetColor("_MainColor", Color.black);

        if (pointLight != null)
            pointLight.color = Color.black;
    }
}
