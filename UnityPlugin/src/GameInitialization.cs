/*
 * Prepares global services before the scene runs, then starts the opening transition. Awake
 * initializes the glossary once, ensures a save exists, loads it and sets up fades. The first
 * Update may wipe the save, and later frames request the splash transition whenever one is
 * available.
 */
using UnityEngine;

public class GameInitialization : MonoBehaviour
{
    bool init;
    public bool FromScratch = false;
    bool TransitionPlayed = false;
    private void Awake()
    {
        if (!Glossary.Initialized)
            Glossary.Initialize();
        SaveLoad.CreateSaveIfNoneYet();
        SaveLoad.Load();
        FadeTransitionScript.Init();
    }
    private void Update()
    {
        if (!init)
        {
            init = true;
            if (FromScratch)
                SaveLoad.ResetEverything();
        }
        else if (!TransitionPlayed && FadeTransitionScript.ToUse != null)
        {
            bool useAnimation = false;
            useAnimation = true;

            FadeTransitionScript.ToUse.PlayTransition(useAnimation ? "ControllerSplash" : "MenuFinal", false);
        }
    }

    /// <summary>
    /// Writes the default always when FromScratch is set; otherwise GetInt returns the 1337
    /// sentinel only for an absent key, and the default is written then.
    /// </summary>
    public void ResetDefault(string key, int defaultval)
    {
        if (FromScratch)
            SaveLoad.SetInt(key, defaultval);
        else if (SaveLoad.GetInt(key, 1337) == 1337)
            SaveLoad.SetInt(key, defaultval);
    }
}
