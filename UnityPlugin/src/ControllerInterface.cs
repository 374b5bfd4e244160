/*
 * Tracks whether the player is on gamepad or keyboard from input seen in OnGUI, and sets cursor
 * visibility and lock from that mode and the pause, menu and mouse-camera state. It also maps
 * named game inputs to KeyCodes. The instance is reached lazily through Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerInterface : MonoBehaviour
{

    public ControllerType controllerType;

    /// <summary>
    /// Awake does not set this; only the Instance getter or setter assigns it.
    /// </summary>
    static ControllerInterface instance;
    public Dictionary<string, KeyCode> gameInputs = new Dictionary<string, KeyCode>();

    public static ControllerInterface Instance
    {
        get
        {
            // On first access with nothing assigned, creates a new GameObject carrying this
            // component.
            if (instance == null)
            {
                GameObject go = new GameObject("ControllerInterface");
                instance = go.AddComponent<ControllerInterface>();
                return instance;
            }
            else
            {
                return instance;
            }
        }
        set
        {
            instance = value;
        }
    }

    void Awake()
    {
        Cursor.visible = false;
    }

    public enum ControllerType : int
    {
        GamePad = 0,
        Keyboard = 1
    }

    // Update is called once per frame
    public void Update()
    {
        bool canShow = false;
        if (ManagerGame.instance != null && ManagerGame.instance.gamePaused)
        {
            canShow = true;
        }
        if (MainMenu.Instance != null)
        {
            canShow = true;
        }
        // The cursor shows and unlocks only in keyboard mode while the game is paused or a main
        // menu exists.
        if (controllerType != ControllerType.GamePad && canShow)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.visible = false;
            bool trueScreen = false;
            if (PlayerController.instance != null && PlayerController.instance.MouseCamMode)
            {
                trueScreen = true;
            }
            // In mouse camera mode a left click locks the cursor, and it stays locked until a
            // later frame takes the unlock branch.
            if (trueScreen)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
            }
        }
    }

    //input abstraction

    public bool GI_Key( string name)
    {
        // The Dictionary indexer throws KeyNotFoundException when name has no mapping, and so do
        // the other GI_ lookups.
        if (Input.GetKey(gameInputs[name])) {
            return true;
        }
        return false;
    }
    public bool GI_KeyDown(string name)
    {
        if (Input.GetKeyDown(gameInputs[name]))
        {
            return true;
        }
        return false;
    }
    public bool GI_KeyUp(string name)
    {
        if (Input.GetKeyUp(gameInputs[name]))
        {
            return true;
        }
        return false;
    }

    public KeyCode GI_GetKeyCode(string name)
    {
        return gameInputs[name];
    }

    /// <summary>
    /// OnGUI runs per GUI event, which is where Event.current holds the key or mouse event that
    /// IsKeyboard checks.
    /// </summary>
    void OnGUI()
    {
        if (controllerType == ControllerType.GamePad)
        {
            if (IsKeyboard())
                SwitchControllerType(ControllerType.Keyboard);
        }
        else
        {
            if (IsGamepad())
                SwitchControllerType(ControllerType.GamePad);
        }
    }

    bool IsKeyboard()
    {
        if (Event.current != null)
        {
            if (Event.current.isKey || Event.current.isMouse)
            {
                return true;
            }
        }

        // Any mouse movement counts as keyboard input.
        if (Input.GetAxis("Mouse X") != 0.0f || Input.GetAxis("Mouse Y") != 0.0f)
        {
            return true;
        }

        return false;
    }

    bool IsGamepad()
    {
        // Polls buttons 0 to 19 of joystick 1 by name, and any held button switches to gamepad.
        for (int i = 0; i < 20; i++)
        {
            if (Input.GetKey("joystick 1 button " + i))
            {
                return true;
            }
        }

        if (Input.GetAxis("Horizontal Right Joystick") != 0 || Input.GetAxis("Vertical Right Joystick") != 0 || Input.GetAxis("Horizontal Left Joystick") != 0 || Input.GetAxis("Vertical Left Joystick") != 0)
        {
            return true;
        }

        return false;
    }

    public void SwitchControllerType(ControllerType newType)
    {
        controllerType = newType;
    }
}
