/*
 * Editor helper for the main menu object: outside play mode it keeps this transform on the camera
 * point of the chosen TestScreen, and ticking FixWaku moves every TextMesh using either listed
 * font onto the new font and material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MainMenu_Editor : MonoBehaviour
{
	public MainMenu.MenuScreen TestScreen;
    public bool FixWaku;
    public Font FontWaku;
    public Font FontNewWaku;
    public Material MatNewWaku;
    public bool HideAnarlandToPreventLeakOmgCallKotaku = false;
	
	void Update()
	{
        if (!Application.isPlaying)
        {
            transform.position = GetComponent<MainMenu>().GetCamPoint(TestScreen).position;
            transform.rotation = GetComponent<MainMenu>().GetCamPoint(TestScreen).rotation;
        }
        if (FixWaku)
        {
            // Cleared first, so the toggle acts as a one-shot button that runs the pass a single
            // time.
            FixWaku = false;
            TextMesh[] FoundObjs = UnityEngine.Object.FindObjectsOfType<TextMesh>();
            int Fixed = 0;
            for(int i = 0; i < FoundObjs.Length; i++)
            {
                if (FoundObjs[i].font == FontWaku || FoundObjs[i].font == FontNewWaku)
                {
                    FoundObjs[i].font = FontNewWaku;
                    // A fontSize of 0 makes the TextMesh use the font's own default size.
                    FoundObjs[i].fontSize = 0;
                    FoundObjs[i].fontStyle = FontStyle.Normal;
                    FoundObjs[i].GetComponent<Renderer>().material = MatNewWaku;
                    Fixed++;
                }
            }
            Debug.Log(Fixed.ToString() + " txt corrigés");
        }
	}
}
