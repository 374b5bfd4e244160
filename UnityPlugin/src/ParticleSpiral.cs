/*
 * Places mySystem's particles along a helix every frame to draw a beam of length LaserLength, and
 * clears the system when that length is zero. Particle x sits x*Spacing along local forward,
 * offset by Radius*weight and rotated about forward by Spiral*x+addangle degrees.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleSpiral : MonoBehaviour
{
    public ParticleSystem mySystem;
    ParticleSystem.Particle[] parts;
    public float Spacing;
    public float Spiral;
    public float Radius;
    public float Add;
    float addangle;
    public Color Color1;
    public Color Color2;
    public int total;
    public int uppercol;
    internal float LaserLength;
    internal float weight = 1;
    void Start()
    {
        if (Application.isPlaying)
        {
            addangle = 0f;
        }
    }

    void LateUpdate()
    {
        if (LaserLength == 0)
        {
            if (mySystem.particleCount > 0)
            {
                mySystem.Clear();
            }
            return;
        }
        mySystem.startLifetime = .1f;
        // One particle per Spacing units, so LaserLength 10 with Spacing 0.5 gives 20. Missing
        // particles are emitted, and surplus ones are moved to the origin below.
        int tot = (int)(LaserLength / Spacing);

        if (mySystem.particleCount < tot)
        {
            mySystem.Emit(tot - mySystem.particleCount);
        }
        parts = new ParticleSystem.Particle[mySystem.particleCount ];
        int cnt = mySystem.GetParticles(parts);
        if (Application.isPlaying)
        {
            // Add counts turns per second, so Add 0.5 rotates the helix 180 degrees each second.
            // The angle only advances in play mode.
            addangle += (Add * Time.deltaTime * 360f);
        }
        for (int x = 0; x < cnt; x++)
        {
            if (x < tot)
            {
                parts[x].position = Vector3.forward * x * Spacing + Quaternion.Euler(Vector3.forward * (Spiral * x + addangle)) * Vector3.right * Radius * weight;
                // Colors form bands: with total 4 and uppercol 1, indices 0 and 1 get Color2 and
                // indices 2 and 3 get Color1, then the pattern repeats. total must be non-zero.
                parts[x].color = (x % total) > uppercol ? (Color)Color1 : Color2;
            }
            else
            {
                parts[x].position = Vector3.zero;
                parts[x].color = (x % total) > uppercol ? (Color)Color1 : Color2;
            }
        }
        mySystem.Simulate(0.05f);
        mySystem.SetParticles(parts, cnt);
    }
}
