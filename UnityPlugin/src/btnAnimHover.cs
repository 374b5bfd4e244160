using UnityEngine;

public class btnAnimHover : MonoBehaviour
{
    // Spécifique de la scène principale
    public GameObject btnGameobject;
    public Texture2D cursorDefault;
    public Texture2D cursorAttack;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Quand la souris passe sur l'élément dédié
    /// </summary>
    void OnMouseEnter()
    {
        Cursor.SetCursor(cursorAttack, Vector2.zero, CursorMode.ForceSoftware);
        //Animation sur l'objet de menu associé
        if (btnGameobject)
        {
            // Speed 1 plays the scale-up forward from its current point.
            btnGameobject.GetComponent<Animation>()["newAnimScaleUp"].speed = 1;
            // The quit button has an extra animation that is driven the same way.
            if (btnGameobject.transform.name == "MenuButtonQuit")
            {
                btnGameobject.GetComponent<Animation>()["newAnimScaleUpQuit"].speed = 1;
            }
            btnGameobject.GetComponent<Animation>().Play();
        }


    }

    /// <summary>
    /// Quand la souris quitte l'élément dédié
    /// </summary>
    void OnMouseExit()
    {
        Cursor.SetCursor(cursorDefault, Vector2.zero, CursorMode.ForceSoftware);
        //Animation sur l'objet de menu associé
        if (btnGameobject)
        {
            // Speed -1 with time set to the end plays the scale-up backward, shrinking the button
            // back.
            btnGameobject.GetComponent<Animation>()["newAnimScaleUp"].speed = -1;
            if (btnGameobject.transform.name == "MenuButtonQuit")
            {
                btnGameobject.GetComponent<Animation>()["newAnimScaleUpQuit"].speed = -1;
                btnGameobject.GetComponent<Animation>()["newAnimScaleUpQuit"].time = btnGameobject.GetComponent<Animation>()["newAnimScaleUpQuit"].length;

            }

            btnGameobject.GetComponent<Animation>()["newAnimScaleUp"].time = btnGameobject.GetComponent<Animation>()["newAnimScaleUp"].length;
            btnGameobject.GetComponent<Animation>().Play();
        }
    }

    private void OnMouseOver()
    {
        // Reapplied every frame while hovering, so the attack cursor stays against any per-step
        // cursor reset.
        Cursor.SetCursor(cursorAttack, Vector2.zero, CursorMode.ForceSoftware);
    }
}
