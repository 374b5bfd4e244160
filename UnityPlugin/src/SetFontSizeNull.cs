/*
 * An edit-mode helper driven by three inspector checkboxes, each of which runs once and unticks
 * itself. FixFontSize sets fontSize to 0 on every TextMesh using a listed font whose size is
 * non-zero or whose style is not Normal, leaving the style unchanged. SearchFontSize only logs
 * such meshes, and FindFontInText counts UI Text components that use a listed font.
 * FindObjectsOfType sees only active objects in loaded scenes.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class SetFontSizeNull : MonoBehaviour
{
    public bool FixFontSize;
    public bool SearchFontSize;
    public bool FindFontInText;
    public Font[] fonts;

    // Update is called once per frame
    void Update()
    {
        if (FixFontSize)
        {
            FixFontSize = false;
            int i = 0;
            TextMesh[] textFound = FindObjectsOfType<TextMesh>();
            for (int j = 0; j < textFound.Length; j++)
            {
                for (int k = 0; k < fonts.Length; k++)
                {
                    if (textFound[j].font == fonts[k])
                    {

                        if (textFound[j].fontSize != 0 || textFound[j].fontStyle != FontStyle.Normal)
                        {
                            textFound[j].fontSize = 0;
                            i++;
                            // Stopping at the first matching font means each mesh is changed and
                            // counted once.
                            break;
                        }
                    }
                }
            }
            Debug.Log(i.ToString() + " textes fontsize corrigés");
        }
        if (FindFontInText)
        {
            FindFontInText = false;
            int i = 0;
            UnityEngine.UI.Text[] textFound = FindObjectsOfType<UnityEngine.UI.Text>();
            for (int j = 0; j < textFound.Length; j++)
            {
                for (int k = 0; k < fonts.Length; k++)
                {
                    if (textFound[j].font == fonts[k])
                    {
                        i++;
                        break;
                    }
                }
            }
            Debug.Log(i.ToString() + " textes fontsize dans texteees");
        }
        if (SearchFontSize)
        {
            SearchFontSize = false;
            int i = 0;
            TextMesh[] textFound = FindObjectsOfType<TextMesh>();
            for (int j = 0; j < textFound.Length; j++)
            {
                for (int k = 0; k < fonts.Length; k++)
                {
                    if (textFound[j].font == fonts[k])
                    {

                        // There is no break here, so a font listed twice in fonts logs and counts
                        // the same mesh twice.
                        if (textFound[j].fontSize != 0 || textFound[j].fontStyle != FontStyle.Normal)
                        {
                            i++;
                            Debug.Log(textFound[j]);
                        }
                    }
                }
            }
            Debug.Log(i.ToString() + " textes fontsize trouvées");
        }
    }
}
