/*
 * In edit mode, draws the SmallColRect of the SpiderBoss on the same object as four debug lines on
 * the plane y = 0.5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpiderBossEditor : MonoBehaviour
{

    // Update is called once per frame
    void Update ()
    {
        if (Application.isPlaying) return;

           DrawRect(GetComponent<SpiderBoss>().SmallColRect);

        
    }

    /// <summary>
    /// Treats rect.x and rect.width as the two x bounds, and rect.y and rect.height as the two z
    /// bounds, joining them corner to corner rather than as position plus size.
    /// </summary>
    public void DrawRect (Rect rect)
    {
        Debug.DrawLine
                (
                new Vector3(rect.x, 0.5f, rect.y),
                new Vector3(rect.width, 0.5f, rect.y)
                );

        Debug.DrawLine
                (
                 new Vector3(rect.x, 0.5f, rect.height),
                 new Vector3(rect.width, 0.5f, rect.height)
                );

        Debug.DrawLine
                (
                new Vector3(rect.x, 0.5f, rect.y),
                new Vector3(rect.x, 0.5f, rect.height)
                );

        Debug.DrawLine
                (
               new Vector3(rect.width, 0.5f, rect.y),
                new Vector3(rect.width, 0.5f, rect.height)
                );
    }
}
