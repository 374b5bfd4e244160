using UnityEngine;

/// <summary>
/// Level statistics report, sent once per level from the game over (gameOver 1) or the score
/// screen (gameOver 0). Its server is not known here: each record is written as one line to the
/// game's log. The instance is the one placed in a scene; with none, nothing is reported.
/// </summary>
public class AnarLytics : MonoBehaviour {

	public static AnarLytics instance;
	public static int data_buildings;

	public bool active = true;

	void Awake () {
		instance = this;
	}

	public void SendData (int version, string level, int gameOver, int riotersAlive, int riotersSleeping, int riotersLost,
		int copsLeft, int copsDown, int time, string rank, string rankCrowd, string rankCops, string rankTime, float crowdX, float crowdZ) {
		Debug.Log("AnarLytics version=" + version + " level=" + level + " gameOver=" + gameOver + " riotersAlive=" + riotersAlive
			+ " riotersSleeping=" + riotersSleeping + " riotersLost=" + riotersLost + " copsLeft=" + copsLeft + " copsDown=" + copsDown
			+ " time=" + time + " rank=" + rank + " rankCrowd=" + rankCrowd + " rankCops=" + rankCops + " rankTime=" + rankTime
			+ " crowdX=" + crowdX + " crowdZ=" + crowdZ + " buildings=" + data_buildings);
	}
}
