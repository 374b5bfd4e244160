/*
 * On click, tweens the main camera over two seconds to posToGo's position and rotation, then plays
 * JoyJump on each "Character"-tagged object whose type is 0.
 */
using UnityEngine;

public class btnCredits : MonoBehaviour {

    GameObject cameraMenu;
    public GameObject posToGo;

	// Use this for initialization
	void Start () {
        cameraMenu = GameObject.Find("Main Camera");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnMouseDown()
    {
        // Cancels tweens still running on the camera, so a repeated click restarts both moves from
        // its current pose.
        iTween.Stop(cameraMenu);
        iTween.MoveTo(cameraMenu, iTween.Hash("position", posToGo.transform.position, "time", 2, "easetype", iTween.EaseType.easeInOutExpo));
        iTween.RotateTo(cameraMenu, iTween.Hash("rotation", posToGo.transform.rotation.eulerAngles, "time", 2 , "easetype", iTween.EaseType.easeInOutExpo));


        GameObject[] characters = GameObject.FindGameObjectsWithTag("Character");
        foreach (GameObject currCharacter in characters)
        {
            if (currCharacter.GetComponent<CuteCharacters>().type == 0)
            {
                currCharacter.transform.FindChild("Graph").GetComponent<Animation>().Play("JoyJump");
            }

        }

    }
}
