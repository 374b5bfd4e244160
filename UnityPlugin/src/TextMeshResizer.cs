/*
 * Tracks the TextMesh on its object and, in edit mode, draws a faint SizeRect outline centered on
 * the object along its local right and up axes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextMeshResizer : MonoBehaviour {

    public Vector2 SizeRect;

    TextMesh myTextMesh;

    string laststring = string.Empty;

	void Update () 
    {
        // These are half extents: a SizeRect of (4, 2) reaches 2 units along right and 1 along up
        // on each side.
        Vector3 Height = transform.up * SizeRect.y / 2 ;

        Vector3 Width = transform.right * SizeRect.x / 2;

        // The first frame only caches the TextMesh and its text; later frames compare the text
        // against that cache.
        if(myTextMesh ==null){myTextMesh = GetComponent<TextMesh>(); laststring = myTextMesh.text;}
            else {
               if (myTextMesh.text != laststring)
                    {
                        // When the text changes, the rotation is zeroed and then set back to its
                        // previous value before the new text is cached.
                        Quaternion proto = transform.rotation;
                        transform.rotation = Quaternion.Euler(Vector3.zero);
                        transform.rotation = proto;
                        laststring = myTextMesh.text;
                    }
            }
 

		if (!Application.isPlaying) 
        {
            Color mycol = new Color(1f, 1f, 1f, 0.3f);
            Debug.DrawLine(transform.position-Width + Height, transform.position-Width-Height,mycol);
            Debug.DrawLine(transform.position + Width + Height, transform.position+Width-Height, mycol);
            Debug.DrawLine(transform.position-Width + Height, transform.position +Width+ Height, mycol);
        Debug.DrawLine(transform.position-Width - Height, transform.position +Width- Height, mycol);
        }
	}
}
