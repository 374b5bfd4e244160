using UnityEngine;

public class btnLoadScene : MonoBehaviour {


    public string sceneToLoad = "Menu";
	// Use this for initialization
    void Start()
    {
        Cursor.visible = true; 

    }

	// Update is called once per frame
	void Update () {
	
	}

    void OnMouseDown()
    {

        // The name must match a scene in the build settings.
        Application.LoadLevel(sceneToLoad);
    }



}
