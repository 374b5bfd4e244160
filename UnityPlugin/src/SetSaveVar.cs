/*
 * Writes valueToSet under the key saveToSet on start, then removes this component. The value stays
 * in memory until SaveLoad.Save runs.
 */
using UnityEngine;

public class SetSaveVar : MonoBehaviour
{
    public string saveToSet;
    public int valueToSet;
    // Use this for initialization
    void Start()
    {
        SaveLoad.SetInt(saveToSet, valueToSet);
        Destroy(this);
    }
}
