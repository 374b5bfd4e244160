/*
 * Holds serializable task data. TaskColor pairs a task type with a colour and an icon. Task stores
 * a type, an integer parameter, a name, UI layout and display fields, and a list of related
 * objects. The constructor sets the core values and seeds that list with one object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


[System.Serializable]
public class TaskColor
{
	public Task.TaskType type;
	public Color col;
	public Sprite Icon;
}

[System.Serializable]
public class Task {
	public enum TaskType
	{
		FreeFlag,  
		CopBuilding,
		LandMark,
		Antenna,
		ExplosiveSpot,
		Statue,
		Friend,
		CageOpen,
        ProtectPoint,
        RocketSabotage
    }
	public Task.TaskType currentTask;
	/// <summary>
	/// The default of 1 only applies when the constructor is not used; the constructor overwrites
	/// it with param.
	/// </summary>
	public int Parameter = 1;
	public int OriginalParameter;
	public float NumberOfTaskForDesc;
	public string Name = string.Empty;
	public Transform myTaskObject;
	public float Shine;
	public float DelayAppear;
	public float Fade;
	public Vector2 smallPosition,bigPosition;
	public Sprite TaskSprite;
	public Color col;
	public bool MainObjective;
	public RectTransform Rect,TextRect,FrameRect;
    public Transform TaskObj;

    public Image Frame;
    public Text Desc;
    public bool Visible;
    public int Order;
	public List<GameObject> objs = new List<GameObject>();
	public float HighLight = 1;
	public Task(Task.TaskType typeoftask,int param,string name,GameObject myobj,Color mycol,Sprite spr)
	{
		col = mycol;
		currentTask = typeoftask;
		Parameter = param;
		Name = name;
		TaskSprite = spr;
		// The list is created by its field initializer before this body runs. A null myobj is
		// stored as a null entry.
		objs.Add(myobj);
	}
}
