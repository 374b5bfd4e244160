/*
 * Keeps game progress as a flat list of named integers in memory and stores it with
 * BinaryFormatter in an Anarcute folder under Documents. GetInt loads the file lazily when the
 * in-memory list is empty, while SetInt only edits memory, so changes reach disk only through
 * Save. The file name follows MainMenu.EventMode at the moment of each save or load.
 * ResetEverything and UnlockEverything write whole sets of default or fully unlocked values
 * through SetInt, and SaveBinder limits which types a save file may deserialize into.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;

public class SaveLoad
{
    //Save File
    //XBOX ONE
    enum Plateforme
    {
        PC,
        Xbox
    }

    static int userID;
    /// <summary>
    /// Assigned only in the static constructor, where it is set to PC.
    /// </summary>
    static Plateforme currentPlatform;

    static bool initialized = false;


    public static bool HeadStockToAvoidMultipleGetInt;
    public static int[] StockOfHeads;

    /// <summary>
    /// Replaced wholesale by Load and CleanCurrentKeys. Keys stay unique as long as entries are
    /// added only through SetInt.
    /// </summary>
    public static Save CurrentSave = new Save();

    public static string savename = "AnarSave.DVDRBN";
    static SaveLoad()
    {
        if (!initialized)
        {
            currentPlatform = Plateforme.PC;


            initialized = true;
        }
    }
    public static int GetInt(string key, int defaultvalue)
    {
        // If no file exists, the list stays empty and every GetInt checks the disk again. A SetInt
        // before the first GetInt makes the list non-empty, so this load is then skipped.
        if (CurrentSave.Datas.Count == 0)
        {
            Load();
        }
        //XBOX
        if (currentPlatform == Plateforme.Xbox)
        {
        }
        else if (currentPlatform == Plateforme.PC)
        {
            // Linear search by exact key; the first match wins, and a missing key returns
            // defaultvalue.
            SaveInt saveInt = CurrentSave.Datas.Find(i => i.keyname == key);
            if (saveInt != null)
            {
                return saveInt.value;
            }
        }

        return defaultvalue;
    }

    public static void SetInt(string key, int valueset)
    {
        //XBOX
        if (currentPlatform == Plateforme.Xbox)
        {
        }
        else if (currentPlatform == Plateforme.PC)
        {
            //try to update the value
            SaveInt saveInt = CurrentSave.Datas.Find(i => i.keyname == key);
            if (saveInt != null)
            {
                // The change is in memory only; it reaches disk on the next Save.
                saveInt.value = valueset;
                return;
            }
            //So there is no save with this key, we make one now !
            CurrentSave.Datas.Add(new SaveInt(key, valueset));
        }
    }

    public static void FixSaveName()
    {
        // Event mode and normal play use separate files, so changing EventMode between a save and
        // a load makes the load read the other file.
        if (MainMenu.EventMode)
        {
            savename = "AnarDemoSave.MEGADVDRBN";
        }
        else
        {
            savename = "AnarSave.DVDRBN";
        }
    }

    public static void Save()
    {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Anarcute/";
        //XBOX
        if (currentPlatform == Plateforme.Xbox)
        {
        }
        else if (currentPlatform == Plateforme.PC)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            FixSaveName();
            // File.Create overwrites any existing save.
            FileStream file = File.Create(path + savename);
            bf.Serialize(file, CurrentSave);
            file.Close();
        }
    }

    public static void Load()
    {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Anarcute/";
        //XBOX
        if (currentPlatform == Plateforme.Xbox)
        {
        }
        else if (currentPlatform == Plateforme.PC)
        {
            FixSaveName();
            // With no file present, CurrentSave is left as it was.
            if (File.Exists(path + savename))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // SaveBinder throws on any type outside the save classes, and that exception
                // propagates to the caller.
                bf.Binder = new SaveBinder();
                FileStream file = File.Open(path + savename, FileMode.Open);
                // The loaded object replaces CurrentSave, dropping any unsaved values set earlier.
                CurrentSave = (Save)bf.Deserialize(file);
                file.Close();
            }
        }
    }

    public static void CheckUsers()
    {
        //XBOX

        if (currentPlatform == Plateforme.PC)
        {
            Debug.Log("PC NO USER CHECK");
        }
        if (currentPlatform == Plateforme.Xbox)
        {
            
        }


    }

    public void OnSignInPopupClosingCallback(int resultType, int userId)
    {
    }

    public static void HeadStockCheck(int number)
    {
        // Fills one entry per index from Head_0 up to Head_(number-1); a head with no stored key
        // reads as 1.
        StockOfHeads = new int[number];
        for (int i = 0; i < StockOfHeads.Length; i++)
        {
            StockOfHeads[i] = GetInt("Head_" + i.ToString(), 1);
        }
    }

    public static void CreateSaveIfNoneYet()
    {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Anarcute/";
        FixSaveName();
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        // With no file yet, every default from ResetEverything is written to disk immediately; an
        // existing file is loaded instead.
        if (!File.Exists(path + savename))
        {
            ResetEverything();
            Save();
        }
        else
        {
            Load();
        }
    }

    public static void ResetEverything()
    {
        //Reset the camera because player didn't start play yet
        AnarCam.ComeFromFirstLevel = false;
        //Unlock Head
        int totalHeads = System.Enum.GetValues(typeof(AnimalList)).Length;

        for (int i = 0; i < totalHeads; i++)
        {
            bool headSeenDefault = false;
            // Heads 5, 6 and 17 start at 1 in both the Head_ and Head_Seen_ keys. Every other head
            // gets -1 and 0 respectively.
            if (i == 17 || i == 5 || i == 6)
            {
                headSeenDefault = true;
            }
            else
            {
                headSeenDefault = false;
            }
            SetInt("Head_" + i.ToString(), headSeenDefault ? 1 : -1);
        }
        for (int i = 0; i < totalHeads; i++)
        {
            bool headSeenDefault = false;
            if (i == 17 || i == 5 || i == 6)
            {
                headSeenDefault = true;
            }
            else
            {
                headSeenDefault = false;
            }
            SetInt("Head_Seen_" + i.ToString(), headSeenDefault ? 1 : 0);
        }
        //Seen Head Secret Levels
        for (int i = 195; i <= 200; i++)
        {
            // Of the keys Head_Seen_195 to Head_Seen_200, only 195 is set to 1.
            SetInt("Head_Seen_" + i.ToString(), i == 195 ? 1 : 0);
        }

        //Levels
        string missionName = string.Empty;
        // Five city prefixes, each with missions 0 to 14. For example, Paris_3 writes Paris_3,
        // Paris_3_Rank, Paris_3_Time, Paris_3_BestTime (60 × 10000 = 600000) and
        // Paris_3_SpeedrunAward.
        for (int j = 0; j < 5; j++)
        {
            //Find name
            if (j == 0)
            {
                missionName = "Tokyo_";
            }
            if (j == 1)
            {
                missionName = "Paris_";
            }
            if (j == 2)
            {
                missionName = "Miami_";
            }
            if (j == 3)
            {
                missionName = "Reykjavik_";
            }
            if (j == 4)
            {
                missionName = "Anarland_";
            }

            //Lock all missions
            SetInt(missionName + "Unlocked", -1);

            //Reset missions
            for (int i = 0; i < 15; i++)
            {
                SetInt(missionName + i.ToString(), -1);

                SetInt(missionName + i.ToString() + "_Rank", -1);

                SetInt(missionName + i.ToString() + "_Time", -1);
                SetInt(missionName + i.ToString() + "_BestTime", 60 * 10000);
                SetInt(missionName + i.ToString() + "_SpeedrunAward", -1);

            }

            //Unlock intro mission
            SetInt(missionName + "0", 0);

            //No Completion
            SetInt(missionName + "Completion", 0);
        }
        // After the loop, mission 0 of each city ends at 0 instead of -1. This line also overrides
        // the -1 written to Tokyo_Unlocked inside the loop.
        SetInt("Tokyo_Unlocked", 1);

        //Reset progress
        SetInt("Progress_Coins", 0);
        SetInt("Progress_IntroLevel", 0);
        SetInt("Progress_GaugeEditor", 0);

        SetInt("MonkeySaved", -1);

        //Riot Levels clothes
        SetInt("RioterClothes", 0);

        //Tuto Riot
        SetInt("tuto_riot_bar", 0);
        SetInt("tuto_frenzy_bar", 0);
        SetInt("frenzy_bar", 0);

        //Notif
        SetInt("Notif_NewHead", 0);

        //Skills
        for (int i = 0; i < 20; i++)
        {
            SetInt("Skill_" + i.ToString(), -1);
        }
    }

    /// <summary>
    /// Sets the in-memory values to a fully unlocked state without saving. Keys it does not touch,
    /// such as Progress_Coins, keep their current values.
    /// </summary>
    public static void UnlockEverything()
    {
        //Unlock Head
        int totalHeads = System.Enum.GetValues(typeof(AnimalList)).Length;

        for (int i = 0; i < totalHeads; i++)
        {
            // Head 54 is the only exception and gets 0; every other head gets 1.
            if (i != 54)
            {
                SetInt("Head_" + i.ToString(), 1);
            }
            else
            {
                SetInt("Head_" + i.ToString(), 0);
            }
        }

        for (int i = 0; i < totalHeads; i++)
        {
            bool headSeenDefault = false;
            if (i == 17 || i == 5 || i == 6)
            {
                headSeenDefault = true;
            }
            else
            {
                headSeenDefault = false;
            }
            SetInt("Head_Seen_" + i.ToString(), headSeenDefault ? 1 : 0);
        }

        for (int i = 195; i <= 200; i++)
        {
            SetInt("Head_Seen_" + i.ToString(), i == 195 ? 1 : 0);
        }

        //Levels
        string missionName = string.Empty;
        // Also covers a sixth prefix, Event_, which ResetEverything never writes. Every mission
        // gets rank 0 and 754 as both its time and best time.
        for (int j = 0; j < 6; j++)
        {
            //Find name
            if (j == 0)
            {
                missionName = "Tokyo_";
            }
            if (j == 1)
            {
                missionName = "Paris_";
            }
            if (j == 2)
            {
                missionName = "Miami_";
            }
            if (j == 3)
            {
                missionName = "Reykjavik_";
            }
            if (j == 4)
            {
                missionName = "Anarland_";
            }
            if (j == 5)
            {
                missionName = "Event_";
            }

            //Set missions to ok
            for (int i = 0; i < 15; i++)
            {
                SetInt(missionName + i.ToString(), 1);
                SetInt(missionName + i.ToString() + "_Rank", 0);
                SetInt(missionName + i.ToString() + "_Time", 754);
                SetInt(missionName + i.ToString() + "_BestTime", 754);
                SetInt(missionName + i.ToString() + "_SpeedrunAward", -1);
            }
            //Unlock all missions
            SetInt(missionName + "Unlocked", 1);


            //Unlock completion
            SetInt(missionName + "Completion", 1);
        }

        SetInt("Progress_GaugeEditor", 1);
        SetInt("Progress_IntroLevel", 1);

        SetInt("frenzy_bar", 1);

        //Skills
        for (int i = 0; i < 20; i++)
        {
            // Skills 0 to 2 are set to 1, and skills 3 to 19 to 0.
            if (i < 3)
            {
                SetInt("Skill_" + i.ToString(), 1);
            }
            else
            {
                SetInt("Skill_" + i.ToString(), 0);
            }
        }
    }

    public static void CleanCurrentKeys()
    {
        // Empties memory only; the file is untouched, and the next GetInt reloads it.
        CurrentSave = new Save();
    }
}

sealed class SaveBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // A name that cannot be resolved gives null, which matches none of the allowed types and
        // so also throws.
        Type found = Type.GetType(typeName + ", " + assemblyName);
        // SaveInt[] is allowed because List<SaveInt> serializes its backing array.
        if (found == typeof(Save) || found == typeof(SaveInt) || found == typeof(SaveInt[]) || found == typeof(List<SaveInt>))
        {
            return found;
        }
        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}

[System.Serializable]
public class SaveInt
{
    public string keyname = string.Empty;
    public int value = -1;
    public SaveInt(string key, int val)
    {
        keyname = key;
        value = val;
    }
}

[System.Serializable]
public class Save
{
    public List<SaveInt> Datas = new List<SaveInt>();
    public Save()
    {
    }
}
