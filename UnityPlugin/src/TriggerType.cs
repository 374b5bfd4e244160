/// <summary>
/// What a BuildingTrigger belongs to, and so what the crowd does when it fills it.
/// </summary>
public enum TriggerType {
	Building,
	Door,
	Antenna,
	RioterBox,
	AssaultStatue,
	LandMark
}
