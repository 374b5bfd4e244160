using UnityEngine;

public class AchievementTest : MonoBehaviour {
    void Awake() {
    }

    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
        // "Dash" must be defined in the Input Manager or GetButtonDown throws.
        if (Input.GetButtonDown("Dash")) {
        }
    }
}
