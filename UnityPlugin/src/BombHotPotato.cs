/*
 * Drives a hot-potato fuse on a carried prop. After its first pickup, the bomb counts down
 * whenever it lies outside a slot, flashing red, beeping and showing each whole second, then
 * explodes. Picking it up again resets the fuse to 4 and shows OFF. Monkey bombs only flag the
 * prop as a bomb.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class BombHotPotato : MonoBehaviour
{
    public bool ImAMonkeyBomb;
    
    public Props myProp;
    public TextMesh Mesh;

    float Shine;
    Material myMat;

    internal float Timer = 5f;
    bool WasCarriedOnce;

    internal bool InSlot;

    void Start()
    {
        myProp.ImBomb = true;
        if (ImAMonkeyBomb)
            return;

        myMat = GetComponent<MeshRenderer>().material;
        myMat.SetTexture("_EmissionMap", null);
        myMat.SetColor("_EmissionColor", Color.black);
    }

    void Update()
    {
        if (ImAMonkeyBomb)
            return;

        if (Shine > 0f)
        {
            // The flash fades over half a second, and squaring Shine makes it dim fast.
            Shine = Mathf.Max(0f, Shine - Time.deltaTime * 2f);

            myMat.SetColor("_EmissionColor", Color.Lerp(Color.black, Color.red, Shine * Shine));
        }

        if (myProp.carried)
            WasCarriedOnce = true;

        if (!InSlot && WasCarriedOnce)
        {
            if (!myProp.carried)
            {
                float before = Timer;
                Timer = Mathf.Max(-1f, Timer - Time.deltaTime);

                // True once per whole second crossed; for example, going from 3.01 to 2.99 moves
                // the ceiling from 4 to 3.
                if (Mathf.Ceil(before) != Mathf.Ceil(Timer))
                {
                    // The clamp lets Timer reach exactly -1. Destroy waits until the end of the
                    // frame, so the position is still valid for the explosion.
                    if (Timer == -1f)
                    {
                        Destroy(gameObject);
                        ManagerGame.instance.Explosion(transform.position, 60f, false);
                    }
                    else
                    {
                        Mesh.text = Mathf.Ceil(Timer).ToString();
                        BeepRed();

                        if (Timer > 0f)
                            Sound.Manager.BipShort.Play(1f, 0.4f);
                        else
                            Sound.Manager.BipRapid.Play(1f, 0.4f);
                    }
                }
            }
            else
            {
                Timer = 4f;
                Mesh.text = "OFF";
            }
        }
    }

    public void BeepRed()
    {
        Shine = 1f;
    }
}
