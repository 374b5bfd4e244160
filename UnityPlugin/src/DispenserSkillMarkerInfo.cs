/// <summary>
/// The perks whose description holds an input icon, by their index in the gauge editor's perk list
/// (BoulonTech.Unlocks there: the non-permanent skills in the order BoulonTech adds them), which
/// is what DescInputPlacer.SkillRead holds.
/// </summary>
public enum DispenserSkillMarkerInfo {
	BUILD = 9,		// building lifter, [Y]
	STOMP = 4,		// tortoise, [B]
	DASH = 10,		// lightning dash, [X]
	LTRIGGER = 8	// explosive props, [LT]
}
