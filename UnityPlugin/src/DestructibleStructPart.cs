/*
 * Debris piece that, once CanBeCleaned is set, waits half a second and then vanishes when touched
 * by a Character-tagged CuteCharacters or by a ProtectPoint. It loses its collider, shrinks to
 * nothing over 0.4 s, plays a sound and optional particles, and is destroyed after 2 s.
 */
using UnityEngine;
using System.Collections;

public class DestructibleStructPart : MonoBehaviour {
    float deleteDelay = 0.5f;
    public bool CanBeCleaned;
    /// <summary>
    /// Set on the first qualifying hit, so later collisions are ignored.
    /// </summary>
    bool Destructing;
    public ParticleSystem PartDestroy;
    public bool NoSound;
	void Update () {
        if (CanBeCleaned)
        {
            if (deleteDelay > 0)
            {
                deleteDelay = Mathf.Max(0, deleteDelay - Time.deltaTime);
            }
        }
          
	}
    void OnCollisionEnter(Collision OtherCollider)
    {
        bool destroy = false;
        if (!Destructing && CanBeCleaned && deleteDelay == 0)
        {
            if (OtherCollider.gameObject.GetComponent<CuteCharacters>() && OtherCollider.transform.tag == "Character")
            {
                destroy = true;
            }
            if (OtherCollider.gameObject.GetComponent<ProtectPoint>())
            {
                destroy = true;
            }
        }
        if (destroy)
        {
            Destructing = true;
            Destroy(GetComponent<Collider>());
            StartCoroutine(ScaleToZero(0.4f));
            // NoSound swaps the heavy impact and camera shake for a quieter gravel sound.
            if (!NoSound)
            {
                AnarCam.instance.Shake(0.3f, 0.8f);
                Sound.Manager.BuildingOnGround.Play(Random.Range(0.8f, 1.4f), 1);
            }
            else
            {
                Sound.Manager.GravelImpact.Play(Random.Range(0.8f, 1.5f), 0.3f);
            }
            if (PartDestroy != null)
            {
                PartDestroy.Play();
            }
            Destroy(this.gameObject, 2);
        }
    }

    IEnumerator ScaleToZero(float time)
    {
        Vector3 startScale = transform.localScale;
        float progress = 1;
        while (progress > 0)
        {
            // Scale falls linearly from full to zero over the given number of seconds.
            progress = Mathf.Max(0, progress - Time.deltaTime / time);
            transform.localScale = startScale * progress;
            yield return null;
        }
    }
}
