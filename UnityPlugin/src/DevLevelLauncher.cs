/*
 * Lists the configured dev levels as floating text labels, lets the left stick move a highlight
 * through them, and loads the chosen scene when Attack is pressed. Start builds one TextMesh label
 * per entry in Levels, so Icons and Levels share indexes; Update reads the stick, changes
 * Selected, then repositions and recolours every label around it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DevLevel
{
    public string LevelName = string.Empty;
    public int SceneID;
    public Object SceneRef;
}

public class DevLevelLauncher : MonoBehaviour
{
    public List<DevLevel> Levels = new List<DevLevel>();
    public List<Transform> Icons;
    public int Selected = 0;

    /// <summary>
    /// Stick value from the previous frame, used to tell a fresh push from a held one.
    /// </summary>
    float prevYAxis;
    /// <summary>
    /// Signed time the stick has been held; a step fires on a fresh push or once this reaches 0.15
    /// in either direction.
    /// </summary>
    float holdaxis;
    // Use this for initialization
    void Start()
    {
        Icons = new List<Transform>();
        for (int i = 0; i < Levels.Count; i++)
        {
            Icons.Add(new GameObject().transform);
            Icons[i].gameObject.AddComponent<TextMesh>();
            Icons[i].GetComponent<TextMesh>().text = Levels[i].LevelName;
            if (Levels[i].LevelName == string.Empty)
            {
                Icons[i].GetComponent<TextMesh>().text = "Empty";
            }
            Icons[i].GetComponent<TextMesh>().text += "(id: " + Levels[i].SceneID.ToString() + ")";
            Icons[i].GetComponent<TextMesh>().characterSize = 5 * 0.001f;
            Icons[i].transform.position = new Vector3(0,i/7f,1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        float YAxis = Input.GetAxis("Vertical Left Joystick");
        if (YAxis == 0f) holdaxis = 0f;
        if (YAxis < 0f) holdaxis -= Time.deltaTime ; if  (YAxis > 0) { holdaxis += Time.deltaTime;}
        if (holdaxis <= -0.15f || (YAxis < 0f && prevYAxis >= 0))
        {
            // Adding Levels.Count before the modulo keeps the index non-negative; pushing down
            // moves to the next entry and wraps from the last back to 0.
            Selected = (Selected + Levels.Count +1 ) % (Levels.Count);if (prevYAxis >= 0f) { holdaxis = 1.2f; }else{holdaxis = 0;}
        }
        if (holdaxis >= 0.15f || (YAxis > 0f && prevYAxis <= 0f))
        {
            Selected = (Selected + Levels.Count - 1) % (Levels.Count); if (prevYAxis <= 0f) { holdaxis = -1.2f; }else{holdaxis = 0;}
        }
        if (Input.GetButton("Attack"))
        {
            // Loads the build index one past SceneID, so SceneID 3 loads scene 4.
            Application.LoadLevel(Levels[Selected].SceneID + 1);
        }

        for (int i = 0; i < Levels.Count; i++)
        {
            // Labels scroll so the selected one sits at y 0; with Selected 2, label 3 sits 1/7
            // below it.
            Icons[i].transform.position = new Vector3(0,(Selected-i)/7f,1);
            if (i == Selected) { Icons[i].GetComponent<TextMesh>().color = Color.black; }
            else {Icons[i].GetComponent<TextMesh>().color = Color.white; }
        }
        prevYAxis = Input.GetAxis("Vertical Left Joystick");

    }
}
