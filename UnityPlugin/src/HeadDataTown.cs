/*
 * Serializable containers, editable even outside play mode, that list head names per city and per
 * unlock category. HeadData records one head's name, flags for where it appears, and the levels
 * containing it. The component's Start is empty, so it runs no logic of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class HeadDataTown : MonoBehaviour {
    #region attributes
    public LevelSelector[] Selectors;
    public Script_HeadCollector Collector;
    public bool CountCharaHeads;
    public List<HeadData> HeadValues = new List<HeadData>();
    public List<string> Tokyo_Heads = new List<string>();
    public List<string> Paris_Heads = new List<string>();
    public List<string> Miami_Heads = new List<string>();
    public List<string> Reykjavik_Heads = new List<string>();
    public List<string> Anarland_Heads = new List<string>();
    public List<string> Event_Heads = new List<string>();
    public List<string> Heads_NowhereUnlock = new List<string>();
    public List<HeadData> Heads_MultipleUnlock = new List<HeadData>();
    #endregion

    void Start() {
    }
}

[Serializable]
public class HeadData
{
    public string Name;
    public bool AlreadyDefaultUnlock;
    public bool MoreThanOneLevel;
    public bool PresentInNoLevel;
    public bool InTokyo;
    public bool InParis;
    public bool InMiami;
    public bool InReykjavik;
    public bool InAnarland;
    public bool InEvent;
    public List<String> LevelContain = new List<string>();
    public List<int> City = new List<int>();
    /// <summary>
    /// Only Name is set here; every flag stays false and both lists start empty.
    /// </summary>
    public HeadData(string newname) {
        this.Name = newname;
    }
}
