/*
 * In edit mode, gives each enabled renderer under HeadContainer the RioterTex entry that MeshTex
 * picks for that child's index. A property block carries the texture, so the shared material stays
 * unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SkinTexAdapt : MonoBehaviour {

    public int[] MeshTex;
    public Transform HeadContainer;
    public Texture[] RioterTex;

    MaterialPropertyBlock Block;
	void Update () {

        if (!Application.isPlaying)
        {
            // MeshTex is indexed by child position, so it needs an entry for every child, disabled
            // ones included.
            for (int i = 0; i < HeadContainer.childCount; i++)
            {
                

                Renderer r = HeadContainer.GetChild(i).GetComponent<Renderer>();

                if (r.enabled)
                {
                    Block = new MaterialPropertyBlock();
                    r.GetPropertyBlock(Block);

                    Block.SetTexture("_MainTex", RioterTex[MeshTex[i]]);

                    r.SetPropertyBlock(Block);
                }
            }
        }
	
	}
}
