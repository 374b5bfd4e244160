/// <summary>
/// The rioters' heads, valued by their head index: the "Head_" + index save keys, the children of
/// the head containers and the "Animal_" + index glossary keys all use it. 55 heads, 0 to 54, then
/// none (-1), which Enum.GetValues puts last, so its length less one is the head count. The code
/// names 30 (CaterPillar, whose slot 30 AnarCam frees after a win), 41 to 45 (the legendaries, one
/// per town: TownID + 41) and 54 (Monkey, the last head, which only the saved monkey wears); the
/// others are named after their glossary key. Butterfly and Mandrill have no index in the code:
/// they sit beside the Caterpillar and the Monkey.
/// </summary>
public enum AnimalList {
	Animal_0, Animal_1, Animal_2, Animal_3, Animal_4, Animal_5, Animal_6, Animal_7, Animal_8, Animal_9,	// 0-9
	Animal_10, Animal_11, Animal_12, Animal_13, Animal_14, Animal_15, Animal_16, Animal_17, Animal_18, Animal_19,	// 10-19
	Animal_20, Animal_21, Animal_22, Animal_23, Animal_24, Animal_25, Animal_26, Animal_27, Animal_28, Animal_29,	// 20-29
	CaterPillar, Butterfly, Animal_32, Animal_33, Animal_34, Animal_35, Animal_36, Animal_37, Animal_38, Animal_39,	// 30-39
	Animal_40, SeaSlug, Unicorn, FloridaTurtle, GoblinShark, Velociraptor, Animal_46, Animal_47, Animal_48, Animal_49,	// 40-49
	Animal_50, Animal_51, Animal_52, Mandrill, Monkey,	// 50-54
	none = -1
}
