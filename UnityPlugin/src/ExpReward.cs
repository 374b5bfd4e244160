/*
 * Declares unlock data with an editable key, icon and test toggles plus internal state. It also
 * declares a frame type that pairs a UI transform with one unlock.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BoulonUnlockable
{
    public string Key;
    /// <summary>
    /// Defaults to 10; being internal, it is not set from the inspector.
    /// </summary>
    internal int MinimumRioters = 10;
    public bool ForceUnlockTest;
    public bool ForceEquipTest;

    internal bool PermanentSkill;

    public Sprite Icon;

    internal bool Unlocked;
    internal bool Equipped;

    internal string Name;
    internal string Desc;

    internal Text myTextPower;
}

public class GUIUnlockFrame
{
    public Transform Frame;
    public BoulonUnlockable myUnlock;

    public GUIUnlockFrame(BoulonUnlockable unlock)
    {
        myUnlock = unlock;
    }
}
