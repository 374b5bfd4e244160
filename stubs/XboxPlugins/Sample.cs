// Plain stand-in of the Xbox sample framework: its menu and drawing interfaces, the display window and the on-screen log.
using UnityEngine;

public interface IExample
{
    void Start();
    bool AmDone { get; }
    void Cleanup();
}

public interface IMenu
{
    void HandleMenu(MenuLayout layout, Menu self);
}

public class Menu
{
}

public class MenuLayout
{
}

public interface IDrawMe
{
    void Display(Rect boundingBox, int fontSize);
}

public class DisplayWindow : MonoBehaviour
{
    internal string text;

    public void SetFromText(string text)
    {
        this.text = text;
    }
}

public static class OnScreenLog
{
    // What the screen shows: everything added, in order.
    internal static readonly System.Text.StringBuilder Text = new System.Text.StringBuilder();

    public static void Add(string msg)
    {
        Text.Append(msg);
    }
}
