using UnityEngine;

/// <summary>
/// Preview panel of the city map, parent of the town maps (LevelSelector). It shows the selected
/// district's thumbnail (ThumbnailTarget) on Preview, its best rank and how many of its heads were
/// found, and the sign a rioter holds up to confirm a level: SignHolderShow rises to 1 while
/// ShowSign is set, and left or right picks Choice (0 plays the level, 1 is the other button).
/// </summary>
public class PreviewDistricts : MonoBehaviour {

	public static PreviewDistricts instance;

	public Transform Preview;
	public Transform MiniFlagPrefab;
	public TextMesh RankAndHeads;
	public Transform Sign;
	public TextMesh SignText;

	[HideInInspector]
	public Sprite ThumbnailTarget;
	[HideInInspector]
	public bool ShowSign;
	[HideInInspector]
	public float SignHolderShow;
	[HideInInspector]
	public int Choice;

	void Awake () {
		instance = this;
	}

	void Update () {
		Preview.GetComponent<SpriteRenderer>().sprite = ThumbnailTarget;
		// The sign rises or drops in a third of a second, and opens on play each time.
		if (ShowSign) {
			SignHolderShow = Mathf.Min(1f, SignHolderShow + Time.deltaTime * 3f);
			if (MainMenu.Instance.GoLeft()) {
				Choice = 0;
			}
			if (MainMenu.Instance.GoRight()) {
				Choice = 1;
			}
		} else {
			SignHolderShow = Mathf.Max(0f, SignHolderShow - Time.deltaTime * 3f);
			Choice = 0;
		}
		Sign.localScale = Vector3.one * SignHolderShow;
	}

	/// <summary>
	/// Shows the saved rank of district level of the town and its heads found over its heads, or
	/// nothing when show is false.
	/// </summary>
	public void SetCurrentRankAndHeads (int town, int level, bool show) {
		RankAndHeads.text = "";
		if (!show) {
			return;
		}
		foreach (LevelSelector map in GetComponentsInChildren<LevelSelector>(true)) {
			if (map.TownID == town) {
				int rank = SaveLoad.GetInt(map.KeyPrefs + level + "_Rank", -1);
				int found = 0;
				foreach (int head in map.links[level].AnimalsInside) {
					if (SaveLoad.GetInt("Head_" + head, -1) != -1) {
						found++;
					}
				}
				RankAndHeads.text = (rank == -1 ? "" : map.RankNames[Mathf.Clamp(rank, 0, 5)] + "  ") + found + "/" + map.links[level].AnimalsInside.Count;
			}
		}
	}

	/// <summary>
	/// Writes the level's name on the sign, with its best time (saved in hundredths under key) once
	/// it has one.
	/// </summary>
	public void SetPancarteText (string key, LevelMapLink link) {
		int time = SaveLoad.GetInt(key + "_Time", -1);
		SignText.text = link.RealLevelName + (time < 0 ? "" : "\n" + time / 6000 + ":" + (time / 100 % 60).ToString("00"));
	}
}
