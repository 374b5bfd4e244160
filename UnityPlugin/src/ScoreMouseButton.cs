/*
 * While the mouse hovers this collider, asks the score display every frame to switch to Choice.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ScoreMouseButton : MonoBehaviour
{
    public Script_ScoreDisplayer myScoreDisplay;

    public int Choice;

    void OnMouseOver()
    {
        myScoreDisplay.ChangeChoice(Choice);
    }
}
