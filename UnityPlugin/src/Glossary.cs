/*
 * Loads a comma-separated text resource into per-row translation records and loads three font
 * sizes (Regular, Dynamic, Small) for default, Russian, Korean, Japanese and Chinese text.
 * Initialize fills the shared Entries list and three prefix-filtered sublists, and sets
 * Initialized; before it runs, every lookup finds nothing. GetTradOnly picks a list by entry kind,
 * finds the key and returns the field for the current Language, or the longest field when
 * FindLonguest is set, which also rewrites Language. The GetWithFont overloads put that text into
 * a TextMesh or a UI Text and swap a Default font for the current language's matching font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Handles all of the game's translations.
/// Warnings :
/// - Use underscores (_), not spaces, to follow the way we did it previously (For example, "Game_PickUpAll" versus "Game PickUpAll")
/// - Make sure the tags for text variants are IDENTICAL to what they are in the strings editor (including typos) (For example, "That's cow" versus "That's a cow")
/// - Because some characters aren't recognized by Excel when saving as .CSV, that's the exception where spaces aren't proscribed. (For example, "Meal (Full heal)" needs to keep the space)
/// </summary>
public static class Glossary
{
  public static TextAsset Translations;
  /// <summary>
  /// Initialize fills all fifteen fonts. GetWithFont matches a component's current font against the
  /// three Default fonts by reference, so only components using those exact assets get swapped.
  /// </summary>
  public static Font Regular_Russian;
  public static Font Regular_Default;
  public static Font Regular_Korean;
  public static Font Regular_Japanese;
  public static Font Regular_Chinese;
  public static Font Dynamic_Russian;
  public static Font Dynamic_Default;
  public static Font Dynamic_Korean;
  public static Font Dynamic_Japanese;
  public static Font Dynamic_Chinese;
  public static Font Small_Russian;
  public static Font Small_Default;
  public static Font Small_Korean;
  public static Font Small_Japanese;
  public static Font Small_Chinese;

  /// <summary>
  /// Entries holds every row with a non-empty key. The three sublists hold references to the same
  /// TranslationElement objects, not copies.
  /// </summary>
  public static List<TranslationElement> Entries = new List<TranslationElement>();
  public static List<TranslationElement> AnimalEntries = new List<TranslationElement>();
  public static List<TranslationElement> MenuEntries = new List<TranslationElement>();
  public static List<TranslationElement> PerkEntries = new List<TranslationElement>();

  /// List of glossary types
  public enum GlossaryEntry
  {
    /// <summary>
    /// Any searches every row; the other values narrow the search to rows whose keys carry the
    /// matching prefix.
    /// </summary>
    Any,        //General entries
    Animal,     //Animals
    Menu,       //Menus
    Perk        //Perk descriptions (in case there are some)
  }

  /// List of languages
  public enum LanguageGlossary
  {
    /// <summary>
    /// The order matches the data columns (column index = value + 1), but GetTradOnly maps each
    /// value explicitly in a switch, so it doesn't depend on these numbers.
    /// </summary>
    English,
    French,
    German,
    Japanese,
    Italian,
    Spanish,
    Korean,
    Portuguese,
    Russian,
    Chinese
  }

  /// <summary>
  /// Generates as stream from an inline string
  /// </summary>
  /// <param name="s">inline string</param>
  /// <returns>stream</returns>
  public static Stream GenerateStreamFromString(string s)
  {
    // The writer is flushed rather than disposed, because disposing a StreamWriter also closes the
    // MemoryStream it wraps.
    MemoryStream stream = new MemoryStream();
    StreamWriter writer = new StreamWriter(stream);
    writer.Write(s);
    writer.Flush();
    // Rewinds to the start, otherwise the reader in Initialize would begin at the end and read
    // nothing.
    stream.Position = 0;
    return stream;
  }

  //Language support
  public static bool Initialized = false;
  /// <summary>
  /// Read by GetTradOnly and both GetWithFont overloads; GetTradOnly overwrites it whenever
  /// FindLonguest is true and the key is found.
  /// </summary>
  public static LanguageGlossary Language = LanguageGlossary.English;

  /// <summary>
  /// When one of these is true, Initialize gathers every distinct character of that language's
  /// column and logs them with SpecialChar and the map-name characters.
  /// </summary>
  static bool ShowRussianCharacters = false;
  static bool ShowKoreanCharacters = false;
  static bool ShowJapaneseCharacters = false;
  static bool ShowChineseCharacters = false;

  /// <summary>
  /// Each item is a one-character string, stored lowercased.
  /// </summary>
  static List<string> RussianChara = new List<string>();
  static List<string> KoreanChara = new List<string>();
  static List<string> JapaneseChara = new List<string>();
  static List<string> ChineseChara = new List<string>();

  /// <summary>
  /// It will get the most longuest translation, as most of our languages are bigger than English
  /// </summary>
  public static bool FindLonguest = false;

  /// <summary>
  /// Loads the fonts and reads every translation from the CSV resource into the glossary lists
  /// </summary>
  public static void Initialize()
  {
    // Paths are relative to a Resources folder; "as Font" leaves the field null if the asset is
    // missing or isn't a Font.
    Regular_Default = Resources.Load("Fonts/NewFonts/Regular_FredokaOne") as Font;
    Regular_Russian = Resources.Load("Fonts/NewFonts/Regular_MalgunCyrlic") as Font;
    Regular_Korean = Resources.Load("Fonts/NewFonts/Regular_Malgun") as Font;
    Regular_Japanese = Resources.Load("Fonts/NewFonts/Regular_NotoJP") as Font;
    Regular_Chinese = Resources.Load("Fonts/NewFonts/Regular_NotoChinese") as Font;

    Dynamic_Default = Resources.Load("Fonts/NewFonts/Dynamic_FredokaOne") as Font;
    Dynamic_Russian = Resources.Load("Fonts/NewFonts/Dynamic_MalgunCyrlic") as Font;
    Dynamic_Korean = Resources.Load("Fonts/NewFonts/Dynamic_Malgun") as Font;
    Dynamic_Japanese = Resources.Load("Fonts/NewFonts/Dynamic_NotoJP") as Font;
    Dynamic_Chinese = Resources.Load("Fonts/NewFonts/Dynamic_NotoChinese") as Font;

    Small_Default = Resources.Load("Fonts/NewFonts/Small_FredokaOne") as Font;
    Small_Russian = Resources.Load("Fonts/NewFonts/Small_MalgunCyrlic") as Font;
    Small_Korean = Resources.Load("Fonts/NewFonts/Small_Malgun") as Font;
    Small_Japanese = Resources.Load("Fonts/NewFonts/Small_NotoJP") as Font;
    Small_Chinese = Resources.Load("Fonts/NewFonts/Small_NotoChinese") as Font;

    // The whole resource is read line by line from memory; a missing "Translations" resource makes
    // the .text access throw before any row is read.
    StreamReader sr = new StreamReader(GenerateStreamFromString(((TextAsset)Resources.Load("Translations")).text));
    while (!sr.EndOfStream)
    {
      String line = sr.ReadLine();
      // Splits on every comma with no quote handling, so cells store commas as semicolons, which
      // FixCommas turns back. Example: "Game_Hi,Hello; friend,Salut" gives English "Hello, friend"
      // and French "Salut".
      string[] fields = line.Split(',');
      // A blank line splits to a single empty field, so it is skipped, as is any row whose first
      // cell is empty.
      if (fields[0] != string.Empty)
      {
        TranslationElement NewEntry = new TranslationElement();
        NewEntry.Key = fields[0];
        // Columns missing from a short row keep the field's empty default, which GetTradOnly later
        // reports as "textnotfound".
        if (fields.Length >1) { NewEntry.A_English = fields[1];  }
        if (fields.Length > 2) { NewEntry.B_French = fields[2]; }
        if (fields.Length > 3) { NewEntry.C_German = fields[3]; }
        if (fields.Length > 4)
        {
          NewEntry.D_Japanese = fields[4];

          if (ShowJapaneseCharacters)
          {
            for (int i = 0; i < fields[4].Length; i++)
            {
              // The membership test uses the character as read, while the stored copy is
              // lowercased.
              if (!JapaneseChara.Contains(fields[4].Substring(i, 1)))
              {
                JapaneseChara.Add(fields[4].Substring(i, 1).ToLower());
              }
            }
          }
        }
        if (fields.Length > 5) { NewEntry.E_Italian = fields[5]; }
        if (fields.Length > 6) { NewEntry.F_Spanish = fields[6]; }
        if (fields.Length > 7)
        {
          NewEntry.G_Korean = fields[7];

          if (ShowKoreanCharacters)
          {
            for (int i = 0; i < fields[7].Length; i++)
            {
              if (!KoreanChara.Contains(fields[7].Substring(i, 1)))
              {
                KoreanChara.Add(fields[7].Substring(i, 1).ToLower());
              }
            }
          }
        }
        if (fields.Length > 8) { NewEntry.H_Portuguese = fields[8]; }
        if (fields.Length > 9)
        {
          NewEntry.I_Russian = fields[9];

          if (ShowRussianCharacters)
          {
            for (int i = 0; i < fields[9].Length; i++)
            {
              if (!RussianChara.Contains(fields[9].Substring(i, 1)))
              {
                RussianChara.Add(fields[9].Substring(i, 1).ToLower());
              }
            }
          }
        }
        if (fields.Length > 10)
        {
          NewEntry.J_Chinese = fields[10];

          if (ShowChineseCharacters)
          {
            for (int i = 0; i < fields[10].Length; i++)
            {
              if (!ChineseChara.Contains(fields[10].Substring(i, 1)))
              {
                ChineseChara.Add(fields[10].Substring(i, 1).ToLower());
              }
            }
          }
        }

        // Added to Entries before the prefix checks, so a row in a sublist is also in Entries.
        Entries.Add(NewEntry);
        
        //Also initializes animal entries in the same time

        if (NewEntry.Key.Length >7 && NewEntry.Key.Substring(0,7)=="Animal_")
        {
          // The key must be longer than the 7-character prefix, e.g. "Animal_Cow" (10 chars) goes
          // into both Entries and AnimalEntries.
          AnimalEntries.Add(NewEntry);
        }

        //Inits menu entries

        if (NewEntry.Key.Length > 7 && NewEntry.Key.Substring(0, 5) == "Menu_")
        {
          // The length guard is 7 while the prefix is 5 characters, so "Menu_Ab" (7 chars) is not
          // filed here but "Menu_Abc" (8) is.
          MenuEntries.Add(NewEntry);
        }

        //Also inits perks entries

        if (NewEntry.Key.Length > 9)
        {
          if (NewEntry.Key.Substring(0, 9) == "PerkName_" 
           || NewEntry.Key.Substring(0, 9) == "PerkDesc_")
          {
            // Keys must be longer than 9 characters and start with either "PerkName_" or
            // "PerkDesc_".
            PerkEntries.Add(NewEntry);
          }
        }

        // Runs after the row is filed, which works because every list shares this one object; the
        // key itself isn't changed.
        NewEntry.FixCommas();
      }
    }

    // Looked up in English only, these keys supply the characters gathered into MapCharacters,
    // which is used only in the debug logs below. A missing key contributes the letters of
    // "textnotfound".
    string[] Maps= {"Tokyo1", "Tokyo2","Tokyo2B", "Tokyo3", "Tokyo4", "Tokyo4B", "TokyoBoss", "TokyoCutscene1", "TokyoCutscene2", "Paris1", "Paris2", "Paris2B", "Paris2C", "Paris3", "Paris4", "Paris5", "ParisBoss", "ParisCutscene", "Miami1", "Miami2", "Miami3", "Miami4", "Miami5", "Miami6", "MiamiBoss", "Miami6B", "Miami6C", "MiamiCutscene1", "MiamiCutscene2", "Reykjavik1", "Reykjavik2", "Reykjavik2B", "Reykjavik3", "Reykjavik4", "Reykjavik5", "Reykjavik6", "ReykjavikBoss", "ReykjavikCutscene", "Anarland1", "Anarland2", "Anarland3", "Anarland4", "Anarland5", "Anarland6", "Anarland7", "AnarlandBoss1", "AnarlandBoss2", "AnarlandCredits" };

    // Prefixed to each debug log.
    string SpecialChar="<>0123456789/.:";

    string MapCharacters=string.Empty;

    for (int i = 0; i < Maps.Length; i++)
    {
      // Works only because Entries has just been filled by the loop above.
      string tempo = Glossary.GetTradOnly(Maps[i], Glossary.GlossaryEntry.Any, true);

      for (int j = 0; j < tempo.Length; j++)
      {        
        if (!MapCharacters.Contains(tempo.Substring(j, 1)))
        {
          MapCharacters += tempo.Substring(j, 1);
        }
      }
    }
    
    

    if (ShowRussianCharacters)
    {
      string test = string.Empty;
      test += SpecialChar;
      test += MapCharacters;
      // Appends each character and also its uppercase form when that form isn't already listed;
      // e.g. ["б"] yields "бБ". Characters without case return themselves from ToUpper, are
      // already listed, and are appended once.
      for (int i = 0; i < RussianChara.Count; i++)
      {        
        test += RussianChara[i];
        if (!RussianChara.Contains((RussianChara[i]).ToUpper()))
        {
          test += RussianChara[i].ToUpper();
        }
      }
      // Logs one string per enabled language.
      Debug.Log(test);
    }

    if (ShowKoreanCharacters)
    {
      string test = string.Empty;
      test += SpecialChar;
      test += MapCharacters;
      for (int i = 0; i < KoreanChara.Count; i++)
      {        
        test += KoreanChara[i];
        if (!KoreanChara.Contains((KoreanChara[i]).ToUpper()))
        {
          test += KoreanChara[i].ToUpper();
        }

      }
      Debug.Log(test);
    }

    if (ShowJapaneseCharacters)
    {
      string test = string.Empty;
      test += SpecialChar;
      test += MapCharacters;
      for (int i = 0; i < JapaneseChara.Count; i++)
      {        
        test += JapaneseChara[i];
        if (!JapaneseChara.Contains((JapaneseChara[i]).ToUpper()))
        {
          test += JapaneseChara[i].ToUpper();
        }
      }
      Debug.Log(test);
    }

    if (ShowChineseCharacters)
    {
      string test = string.Empty;
      test += SpecialChar;
      test += MapCharacters;
      for (int i = 0; i < ChineseChara.Count; i++)
      {        
        test += ChineseChara[i];
        if (!ChineseChara.Contains((ChineseChara[i]).ToUpper()))
        {
          test += ChineseChara[i].ToUpper();
        }
      }
      Debug.Log(test);
    }
    // Initialize neither checks this flag nor clears the lists, so calling it twice appends every
    // row again; lookups still return the first copy.
    Initialized = true;
  }

  /// <summary>
  /// Translates a string key into a sentence, in the language (Language variable) set up at the moment
  /// </summary>
  /// <param name="key">Name of the key</param>
  /// <returns>Translated text</returns>
  public static string GetTradOnly(string key, GlossaryEntry KindOfEntry = GlossaryEntry.Any,bool EnglishOnly=false)
  {
    // Defaults to all rows; only one of the following assignments can match.
    List<TranslationElement> ptr = Entries;
    if (KindOfEntry == GlossaryEntry.Animal) { ptr = AnimalEntries; }
    if (KindOfEntry == GlossaryEntry.Menu) { ptr = MenuEntries; }
    if (KindOfEntry == GlossaryEntry.Perk) { ptr = PerkEntries; }

    string Translation = string.Empty;

    // A linear scan with case-sensitive comparison that returns the first matching row, or null.
    // With duplicate keys, the earliest row wins.
    TranslationElement Found = ptr.Find(i => i.Key == key);
    
    if (Found != null)
    {
      // EnglishOnly bypasses both Language and FindLonguest and leaves Language unchanged.
      if (EnglishOnly) { Translation = Found.A_English; }
      else
      {
        // Normal path: returns the field for the current Language, with no fallback to English.
        if (!FindLonguest)
        {        
          switch (Language)
          {
            case LanguageGlossary.English: Translation = Found.A_English;  break;
            case LanguageGlossary.German: Translation = Found.C_German;  break;
            case LanguageGlossary.French: Translation = Found.B_French;  break;            
            case LanguageGlossary.Japanese: Translation = Found.D_Japanese; break;
            case LanguageGlossary.Italian: Translation = Found.E_Italian; break;
            case LanguageGlossary.Spanish: Translation = Found.F_Spanish; break;
            case LanguageGlossary.Korean: Translation = Found.G_Korean; break;
            case LanguageGlossary.Portuguese: Translation = Found.H_Portuguese; break;
            case LanguageGlossary.Russian: Translation = Found.I_Russian; break;
            case LanguageGlossary.Chinese: Translation = Found.J_Chinese; break;
          }
        }
        else
        {
          //We find the longest translation possible, and we make sure the selected language alsp becomes the one selected

          Language = LanguageGlossary.English;
          // Compares English, French, German, Italian, Russian, Portuguese and Chinese by Length
          // (UTF-16 units), keeping the earlier one on ties; Japanese, Spanish and Korean aren't
          // compared. Example: "Start"(5), "Démarrer"(8), "Starten"(7) picks French and sets
          // Language to French.
          Translation = Found.A_English;

          if (Found.B_French.Length > Translation.Length)
          {
            Language = LanguageGlossary.French;
            Translation = Found.B_French;
          }

          if (Found.C_German.Length > Translation.Length)
          {
            Language = LanguageGlossary.German;
            Translation = Found.C_German;
          }

          if (Found.E_Italian.Length > Translation.Length)
          {
            Language = LanguageGlossary.Italian;
            Translation = Found.E_Italian;
          }

          if (Found.I_Russian.Length > Translation.Length)
          {
            Language = LanguageGlossary.Russian;
            Translation = Found.I_Russian;
          }

          if (Found.H_Portuguese.Length > Translation.Length)
          {
            Language = LanguageGlossary.Portuguese;
            Translation = Found.H_Portuguese;
          }

          if (Found.J_Chinese.Length > Translation.Length)
          {
            Language = LanguageGlossary.Chinese;
            Translation = Found.J_Chinese;
          }

        }
      }
    }

    // An empty field counts as missing. "#" becomes a newline, so "Press#Start" shows on two
    // lines.
    if (Translation!= string.Empty)
    {
      Translation = Translation.Replace("#", "\n");
      return Translation;
    }

    // Returned both for an unknown key and for a key whose selected language cell is empty.
    return "textnotfound";
  }

  /// <summary>
  /// Sets the text, then swaps only a Default font for the current language's font of the same
  /// size. English and the other Latin-script languages change nothing, so an already swapped font
  /// stays when Language goes back.
  /// </summary>
  public static void GetWithFont(string key, TextMesh tm, GlossaryEntry KindOfEntry = GlossaryEntry.Any)
  {
    tm.text = GetTradOnly(key, KindOfEntry, false);

    // Checked after GetTradOnly, so with FindLonguest the font follows the language that was just
    // picked.
    if (Language == LanguageGlossary.Russian)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Russian; }
      else if (tm.font == Dynamic_Default) { tm.font = Dynamic_Russian; }
      else if (tm.font == Small_Default) { tm.font = Small_Russian; }
    }
    if (Language == LanguageGlossary.Korean)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Korean; }
      else if (tm.font == Dynamic_Default) { tm.font = Dynamic_Korean; }
      else if (tm.font == Small_Default) { tm.font = Small_Korean; }
    }
    if (Language == LanguageGlossary.Japanese)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Japanese; }
      else if (tm.font == Dynamic_Default) { tm.font = Dynamic_Japanese; }
      else if (tm.font == Small_Default) { tm.font = Small_Japanese; }
    }
    if (Language == LanguageGlossary.Chinese)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Chinese; }
      else if (tm.font == Dynamic_Default) { tm.font = Dynamic_Chinese; }
      else if (tm.font == Small_Default) { tm.font = Small_Chinese; }
    }

    // A TextMesh draws through its Renderer's material, which must match the font. This runs on
    // every call, even without a swap, and throws if there is no Renderer.
    tm.GetComponent<Renderer>().material = tm.font.material;
    
  }


  /// <summary>
  /// UI Text version of the TextMesh overload; it sets no material, and perk keys get special
  /// handling for Korean, Japanese and Chinese.
  /// </summary>
  public static void GetWithFont(string key, Text tm, GlossaryEntry KindOfEntry = GlossaryEntry.Any)
  {
    tm.text = GetTradOnly(key, KindOfEntry, false);
    

    bool perktext = false;

    // Any key starting with "Perk" (case-sensitive) counts, whatever KindOfEntry is. The length
    // guard keeps Substring from throwing on keys shorter than 4.
    if (key.Length >= 4)
    {
      if (key.Substring(0,4) == "Perk" ) { perktext = true; }

      
    }

    if (Language == LanguageGlossary.Russian)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Russian; }
      else if (tm.font == Dynamic_Default) { tm.font = Dynamic_Russian; }
      else if (tm.font == Small_Default) { tm.font = Small_Russian; }
    }
    if (Language == LanguageGlossary.Korean)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Korean; }
      else if (tm.font == Dynamic_Default) {

        // Perk text on the Dynamic font moves to the Small font, with best-fit disabled and size
        // fixed at 15. These settings are not restored later, and Russian has no such rule.
        if (perktext)
        {
          tm.font = Small_Korean;
          tm.resizeTextForBestFit = false;
          tm.fontSize = 15;
        }
        else
        {
          tm.font = Dynamic_Korean;
        }
      }
      else if (tm.font == Small_Default) { tm.font = Small_Korean; }
    }
    if (Language == LanguageGlossary.Japanese)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Japanese; }
      else if (tm.font == Dynamic_Default)
      {
        if (perktext)
        {
          tm.font = Small_Japanese;
          tm.resizeTextForBestFit = false;
          tm.fontSize = 15;
        }
        else
        {
          tm.font = Dynamic_Japanese;
        }
      }
      else if (tm.font == Small_Default) { tm.font = Small_Japanese; }
    }
    if (Language == LanguageGlossary.Chinese)
    {
      if (tm.font == Regular_Default) { tm.font = Regular_Chinese; }
      else if (tm.font == Dynamic_Default)
      {
        if (perktext)
        {
          tm.font = Small_Chinese;
          tm.resizeTextForBestFit = false;
          tm.fontSize = 15;
        }
        else
        {
          tm.font = Dynamic_Chinese;
        }
      }
      else if (tm.font == Small_Default) { tm.font = Small_Chinese; }
    }

  }

}
