using UnityEngine;

//devenu POOL
[System.Serializable]
public class MagicParticle
{
    /// <summary>
    /// Prefab key passed to the shared particle pool; every call goes through Particle.manager.
    /// </summary>
    public GameObject part;

    public void PlayOneShot(Vector3 position)
    {
        Particle.manager.Play(part, position);
    }
    public void PlayOneShotRotation(Vector3 position, Vector3 forw)
    {
        Particle.manager.PlayRotation(part, position, forw);
    }

    /// <summary>
    /// Input: pool Emitter, boolean value to tell if startPlay or no 
    /// Output to like a little effect like vigities for the player 
    /// </summary>
    /// <param name="PlayOnStart"></param>
    /// <returns></returns>
    public GameObject GetOne(bool PlayOnStart = true)
    {
        return Particle.manager.Get(part, PlayOnStart);
    }

    /// <summary>
    /// Input: pool Emitter, boolean value to tell if startPlay or no, Position
    /// Output to like a little effect like vigities for the player 
    /// </summary>
    /// <param name="PlayOnStart"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public GameObject GetOne(Vector3 position, bool PlayOnStart)
    {
        return Particle.manager.Get(part, PlayOnStart, position);
    }

    /// <summary>
    /// Input: pool Emitter, boolean value to tell if startPlay or no, Position
    /// Output to like a little effect like an explosion
    /// </summary>
    /// <param name="PlayOnStart"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public GameObject GetOneShot(Vector3 position, bool PlayOnStart)
    {
        return Particle.manager.GetOneShot(part, PlayOnStart, position);
    }
}
