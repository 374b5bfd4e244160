using UnityEngine;

/// <summary>
/// Displayed score actScore counts up one point at a time toward the real score.
/// </summary>
public class Score : MonoBehaviour
{
	public int score;
	
	public int actScore = 0;
	
	public float actTimeScore = 0;
	public float timeScore = 0.005f;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (actScore < score) {
			actTimeScore += Time.deltaTime;
		
			// About one point per frame at normal frame rates, since a frame lasts longer than
			// 0.005 s; 100 points take about 100 frames.
			if (actTimeScore > timeScore) {
				actTimeScore = 0;
				actScore++;
			}
		}
	}
	
	public void addScore (int scoreToAdd)
	{
		score += scoreToAdd;
	}
}
