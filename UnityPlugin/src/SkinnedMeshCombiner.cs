using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Merges all child skinned meshes into one SkinnedMeshRenderer on this object and packs their
/// textures into one atlas.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour {
   private bool combined=false;
   public Material Mat;
   void Awake()
   {
      //move it away to isolate the gameobject
      this.transform.parent = null;
      // At the origin with identity rotation, this transform's worldToLocalMatrix is identity, so
      // the bind poses below depend only on the bones.
      this.transform.position = Vector3.zero;
      this.transform.rotation = Quaternion.identity;
   }
   
   void Combine()
   {
      //the basics - get em all
      SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
      
      //store the bone transforms
      List<Transform> boneTransforms = new List<Transform>();
      
      //store the bone weights
      List<BoneWeight> boneWeights = new List<BoneWeight>();
      
      //store the combine instances, textures and materials
      List<CombineInstance> combineInstances = new List<CombineInstance>();
      List<Texture2D> tex = new List<Texture2D>();
      List<Material> mats = new List<Material>();
      int ParcouRenderer = 0;
      foreach (SkinnedMeshRenderer smr in smrs)
          ParcouRenderer += smr.sharedMesh.subMeshCount;
      // Sized by the total submesh count; only the first smrs.Length entries are written, one
      // vertex count per renderer.
      int[] TempVert = new int[ParcouRenderer];

      int boneOffset =0;
      for (int i = 0; i < smrs.Length; ++i)
      {
          SkinnedMeshRenderer smr = smrs[i];
          BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;

          mats.Add(smrs[i].material);

          foreach (BoneWeight bw in meshBoneweight)
          {
              BoneWeight temp = bw;
              // Bone indices shift by the bones of earlier renderers. If the first mesh has 20
              // bones, index 3 in the second mesh becomes 23, matching the concatenated bone list.
              temp.boneIndex0 += boneOffset;
              temp.boneIndex1 += boneOffset;
              temp.boneIndex2 += boneOffset;
              temp.boneIndex3 += boneOffset;
              boneWeights.Add(temp);
          }
          boneOffset += smr.bones.Length;

          //get the 'static' bone transforms
          Transform[] bones = smr.bones;
          foreach (Transform bone in bones)
             boneTransforms.Add(bone);

          // The UV loop takes one rect per mesh in order, so this list has to hold one texture per
          // renderer: one without a texture takes a plain white one.
          if(smrs[i].material.mainTexture != null)
            tex.Add(smrs[i].GetComponent<Renderer>().material.mainTexture as Texture2D);
          else
            tex.Add(Texture2D.whiteTexture);

          CombineInstance combineInstance = new CombineInstance();
          combineInstance.mesh = smr.sharedMesh;

          TempVert[i] = combineInstance.mesh.vertexCount;
          //store this to _pass_ to CombineMesh, and then clean em up in the gameobject
          combineInstance.transform = smr.transform.localToWorldMatrix;
          
          combineInstances.Add(combineInstance);
          
          //destroy the object
          Destroy(smr.gameObject);
      }
      
      // calculate the bind poses from the static transforms
      List<Matrix4x4> bindPoses = new List<Matrix4x4>();
      for (int b = 0; b < boneTransforms.Count; ++b)
      {
   
          bindPoses.Add(boneTransforms[b].worldToLocalMatrix * transform.worldToLocalMatrix);
      }
      
      //now we have to make this a skinned mesh renderer' 
      // first, let's make sure it is the skinnedmeshrenderer
      SkinnedMeshRenderer r  = gameObject.AddComponent<SkinnedMeshRenderer>();

      

      r.sharedMesh = new Mesh();
      // Merging into one submesh concatenates vertices in renderer order, which the UV loop and
      // the bone weights both rely on.
      r.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
      Texture2D atlas = new Texture2D(128, 128);

      // PackTextures returns one rect per input texture in normalized 0-1 atlas coordinates and
      // may grow the atlas beyond 128.
      Rect[] rects = atlas.PackTextures(tex.ToArray(), 0);// 0 is the padding

      Vector2[] uvs = r.sharedMesh.uv;
      Vector2[] atlasUVs = new Vector2[uvs.Length];
      
      int TextAct = 0;
      int Move = 0;

      for (int i = 0; i < atlasUVs.Length; i++)
      {
          atlasUVs[i].x = Mathf.Lerp(rects[TextAct].xMin, rects[TextAct].xMax, uvs[i].x);
          atlasUVs[i].y = Mathf.Lerp(rects[TextAct].yMin, rects[TextAct].yMax, uvs[i].y);
        
          // Moves to the next mesh's rect after that mesh's last vertex. With counts 100 and 50,
          // vertices 0-99 use rect 0 and 100 onward use rect 1.
          if (i + 1 >= TempVert[TextAct] + Move)
          {
              Move += TempVert[TextAct];
              TextAct++;
          }

      }
      
      r.sharedMesh.uv = atlasUVs;
     

      r.materials = mats.ToArray();
      // Bone4 matches the four weights stored per BoneWeight.
      r.quality = SkinQuality.Bone4;
      
      //sets
      r.updateWhenOffscreen = true;
      r.bones = boneTransforms.ToArray();
      // Weights were appended in the same renderer order as the vertices, so each one lines up
      // with its vertex.
      r.sharedMesh.boneWeights = boneWeights.ToArray();
      r.sharedMesh.bindposes = bindPoses.ToArray();
      r.sharedMesh.RecalculateBounds();
   }

   void Update()
   {
      if ( !combined )
      {
         Combine();
         combined = true;
      }
   }
}
