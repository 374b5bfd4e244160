using UnityEngine;

/// <summary>
/// Destroys its own GameObject once the attached system and its children have no live particles.
/// </summary>
public class ParticleDestroyAfterPlay : MonoBehaviour
{
    ParticleSystem mysys;
    // Use this for initialization
    void Start()
    {
        mysys = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!mysys.IsAlive(true))
        {
            GameObject.Destroy(gameObject);
        }
    }
}
