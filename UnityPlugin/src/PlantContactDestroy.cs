/*
 * Makes a plant collapse once when an object tagged Character enters its trigger. It plays its
 * death particles detached from itself, disables its collider and plays a sound. It then shrinks
 * and tips the plant over a random horizontal axis, and finally destroys both the plant and the
 * particles.
 */
using UnityEngine;
using System.Collections;

public class PlantContactDestroy : MonoBehaviour
{
    public ParticleSystem MyDeathParticles;

    bool Bursted;
    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Character" && !Bursted)
        {
            Bursted = true;
            StartCoroutine(Burst());

        }
    }
    IEnumerator Burst()
    {
        float LocalScale = transform.localScale.x;

        Quaternion originalRot = transform.rotation;
        float LifeTime = MyDeathParticles.duration;
        MyDeathParticles.transform.parent = null;
        MyDeathParticles.Play();
        GetComponent<Collider>().enabled = false;
        float TimeWait = 0f;
        Vector3 RotateAxis = (Quaternion.Euler(Vector3.up * Random.Range(0f, 360f)) * Vector3.forward);
        Sound.Manager.TreePull.Play(transform.position);
        // The loop runs for the longer of the particle duration and 0.25 s, while the shrink and
        // tilt only complete at 0.4 s (2.5 × 0.4 = 1). A 0.25 s run therefore ends near scale
        // 0.375 and 56.25 degrees.
        while (TimeWait < LifeTime || TimeWait < 0.25f)
        {
            TimeWait += Time.deltaTime;
            transform.localScale = Vector3.one * LocalScale * (1f - Mathf.Clamp01(TimeWait * 2.5f));
            transform.rotation = Quaternion.AngleAxis(Mathf.Clamp01(TimeWait * 2.5f) * 90f, RotateAxis) * originalRot;
            yield return null;
        }
        Destroy(gameObject);
        Destroy(MyDeathParticles.gameObject);
    }
}
