/*
 * Plays a footstep effect when FootStep is called with PlayFootSteps set. Index 0 fires the first
 * smoke system and a metal hit at its position, and any other index uses the second. Each step
 * also plays a heavy-object sound with a random value from 0.9 to 1.3.
 */
using UnityEngine;

public class FootstepPlayer : MonoBehaviour {
    public bool PlayFootSteps;

    public ParticleSystem PartSmoke1;
    public ParticleSystem PartSmoke2;

    private void Start() {
    }

    private void Update() {
    }

    public void FootStep(int i) {
        if (PlayFootSteps) {
            if (i == 0) {
                PartSmoke1.Play();
                Sound.Manager.MetalHit.Play(PartSmoke1.transform.position);
                Sound.Manager.HeavyObject.Play(Random.Range(0.9f, 1.3f));
            } else {
                PartSmoke2.Play();
                Sound.Manager.MetalHit.Play(PartSmoke2.transform.position);
                Sound.Manager.HeavyObject.Play(Random.Range(0.9f, 1.3f));
            }
        }
        
    }
}
