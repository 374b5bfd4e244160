using UnityEngine;

public class CameraMouse : MonoBehaviour
{
    /// Spécifique de la scène principale
    public Texture2D cursorDefault;
    public Texture2D cursorAttack;
    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        // Resets the cursor every physics step, overriding any cursor set since the last one.
        Cursor.SetCursor(cursorDefault, Vector2.zero, CursorMode.ForceSoftware);

    }
}
