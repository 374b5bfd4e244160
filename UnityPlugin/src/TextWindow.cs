/*
 * Holds a string and draws it as a non-wrapping, top-left-aligned label inside the given rectangle
 * at the given font size, as an IDrawMe.
 */
using UnityEngine;
 
public class TextWindow : IDrawMe
{
    public string text;
     
    public TextWindow(string output)
    {
        this.text = output;
    }
     
    public void Display(Rect boundingBox, int fontSize)
    {
         
        //display status
         
        GUIStyle style = GUI.skin.GetStyle("Label");
        style.fontSize = fontSize;
        style.alignment = TextAnchor.UpperLeft;
        style.wordWrap = false;
        GUI.Label(boundingBox, this.text, style);
         
    }
}
