using UnityEngine;

/// <summary>
/// One music track and the place it plays in; Music picks at random among the tracks of a place.
/// </summary>
[System.Serializable]
public class TrackData {

	public enum TrackPlace {
		Tokyo, Paris, Miami, Reykjavik, Anarland,
		Boss_Tokyo, Boss_Paris, Boss_Miami, Boss_Reykjavik, Boss_Final1, Boss_Final2,
		Action, Victory, Apocalypse
	}

	public TrackPlace Place;
	public AudioClip Track;
}
