/*
 * In the editor, copies RioterMin into both texts of an old-style CrashDoor each frame so that the
 * shown count follows the setting.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CrashDoor_Editor : MonoBehaviour {

    // Update is called once per frame
    void Update()
    {
        if (!Application.isPlaying && !GetComponent<CrashDoor>().NewCrashDoors)
        {
            GetComponent<CrashDoor>().Texts[0].text = GetComponent<CrashDoor>().RioterMin.ToString();
            GetComponent<CrashDoor>().Texts[1].text = GetComponent<CrashDoor>().RioterMin.ToString();
        }
    }
}
