/*
 * Formats a whole number of seconds as hours, minutes and seconds.
 */
using UnityEngine;

public class ShowGameStats : MonoBehaviour {

    void Start()
    {
      
    }

    void Update()
    {
    }

    public string IntTimeToString(int time)
    {
        string result = string.Empty;

        // Integer division already floors, so 3725 gives 1 hour, then 125 / 60 = 2 minutes, then 5
        // seconds: "1h2m5s".
        int hours = (int)Mathf.Floor(time / 3600);
        int minutes = (int)Mathf.Floor((time - hours * 3600) / 60);
        int seconds = time - hours * 3600 - minutes * 60;


        result = hours.ToString() + "h" + minutes.ToString() + "m" + seconds.ToString()  + "s";

        return result;
    }
}
