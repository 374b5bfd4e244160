using System;
using System.Linq;

/// <summary>
/// Handles each row of a file, in a single structure. Has the key (the name that allows us to find the text we need) and every language.
/// </summary>
[Serializable]
public class TranslationElement
{
  //Key for retrieving a translation (like "Game_hello")
  public string Key = string.Empty;

  //All of the translations for every language
  public string A_English = string.Empty;
  public string B_French = string.Empty;
  public string C_German = string.Empty;
  public string D_Japanese = string.Empty;
  public string E_Italian = string.Empty;
  public string F_Spanish = string.Empty;
  public string G_Korean = string.Empty;
  public string H_Portuguese = string.Empty;
  public string I_Russian = string.Empty;
  public string J_Chinese = string.Empty;
  
  /// <summary>
  /// Replaces all semicolons with commas
  /// </summary>
  public void FixCommas()
  {
    A_English = ReplaceCommas(A_English);
    B_French = ReplaceCommas(B_French);
    C_German = ReplaceCommas(C_German);
    D_Japanese = ReplaceCommas(D_Japanese);
    E_Italian = ReplaceCommas(E_Italian);
    F_Spanish = ReplaceCommas(F_Spanish);
    G_Korean = ReplaceCommas(G_Korean);
    H_Portuguese = ReplaceCommas(H_Portuguese);
    I_Russian = ReplaceCommas(I_Russian);
    J_Chinese = ReplaceCommas(J_Chinese);
  }

  /// <summary>
  /// Converts every semicolon found in the string into a comma
  /// </summary>
  /// <param name="tochange">string to process</param>
  /// <returns></returns>
  public string ReplaceCommas(string tochange)
  {
    string result = tochange;
    // A single Replace already changes every semicolon, so the loop runs its body at most once.
    while (result.Contains(";"))
    {
      result = result.Replace(";", ",");
    }
    return result;
  }

  //Default constructor of TranslationElement

  public TranslationElement()
  {

  }

}
