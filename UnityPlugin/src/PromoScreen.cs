/*
 * Shows an overlay of screen objects that pop in one after another over a darkening background,
 * and hides them again. Start records each screen's authored scale and rotation, then collapses it
 * to zero. Show and Hide animate toward or away from those stored values by list index, so Start
 * must run first. Show also writes HasSeenDemoCompletion to the save and saves it. In event mode,
 * once the background has faded in, the Attack button either quits or hides the overlay and
 * re-enables the main menu after the fade-out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PromoScreen : MonoBehaviour
{

    public Image background;
    public GameObject[] screens;

    public AnimationCurve curveBump;
    public AnimationCurve curveBumpOut;
    internal bool Visible;

    public List<Vector3> endSize = new List<Vector3>();
    public List<Quaternion> endRotation = new List<Quaternion>();

    public bool debugCommands;

    public static bool SeenByPlayer = false;

    void Awake()
    {
        if (SaveLoad.GetInt("HasSeenDemoCompletion", -1) == 1)
        {
            return;
        }
    }
    void Start()
    {
        background.color = new Color(0, 0, 0, 0);
        foreach (GameObject go in screens)
        {
            endSize.Add(go.transform.localScale);
            endRotation.Add(go.transform.rotation);
            go.transform.localScale = Vector3.zero;
        }
    }

    // Update is called once per frame
    bool CanPressA;
    /// <summary>
    /// Set only when Hide was triggered by the Attack button, so HideBackground re-enables MainMenu
    /// only in that case.
    /// </summary>
    bool MustReviveMenu;
    public static bool MustQuit;
    void Update()
    {
        if (Visible && MainMenu.EventMode)
        {
            // CanPressA turns true only when ShowBackground finishes its one-second fade and is
            // cleared on the first press, so presses during the fade-in are ignored.
            if (CanPressA)
            {
                if (Input.GetButtonDown("Attack"))
                {
                    if (MustQuit)
                    {
                        Debug.Log("EXIT");
                        Application.Quit();
                    }
                    else
                    {
                        CanPressA = false;
                        MustReviveMenu = true;
                        Hide();
                    }
                }
            }
        }
        // Test keys enabled from the inspector: B hides at once, V plays the hide animation and C
        // plays the show animation.
        if (debugCommands)
        {
            if (Input.GetKeyDown(KeyCode.B))
            {
                InstantHide();
            }
            if (Input.GetKeyDown(KeyCode.V))
            {
                Hide();
            }
            if (Input.GetKeyDown(KeyCode.C))
            {
                Show();
            }
        }

    }
    IEnumerator ShowElement(GameObject element, float delay, Vector3 endSize, Quaternion endRotation)
    {
        yield return new WaitForSeconds(delay);
        Sound.Manager.Menu_Switch3.Play();
        float actTimeAnim = 0f;
        float timeAnim = .5f;
        while (actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.deltaTime;
            element.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, endSize, curveBump.Evaluate(actTimeAnim / timeAnim));
            // The element starts turned 25 degrees further about z and eases to its authored
            // rotation. LerpUnclamped lets curveBump overshoot past the target.
            element.transform.rotation = Quaternion.LerpUnclamped(Quaternion.Euler(endRotation.eulerAngles.x, endRotation.eulerAngles.y,
              endRotation.eulerAngles.z + 25f), endRotation, curveBump.Evaluate(actTimeAnim / timeAnim));
            yield return null;
        }
    }
    IEnumerator ShowBackground()
    {
        float actTimeAnim = 0f;
        float timeAnim = 1f;
        while (actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.deltaTime;
            background.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, .67f), actTimeAnim / timeAnim);
            yield return null;
        }
        CanPressA = true;
    }
    IEnumerator HideElement(GameObject element, float delay, Vector3 endSize)
    {
        yield return new WaitForSeconds(delay);
        float actTimeAnim = 0f;
        float timeAnim = .5f;
        Vector3 baseScale = element.transform.localScale;
        while (actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.deltaTime;
            element.transform.localScale = Vector3.LerpUnclamped(baseScale, Vector3.zero, curveBumpOut.Evaluate(actTimeAnim / timeAnim));
            yield return null;
        }
    }
    IEnumerator HideBackground()
    {
        // Waits 1.5 s after Hide starts, then fades alpha from 0.67 to 0 over one second.
        yield return new WaitForSeconds(1.5f);
        float actTimeAnim = 0f;
        float timeAnim = 1f;
        while (actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.deltaTime;
            background.color = Color.Lerp(new Color(0f, 0f, 0f, .67f), new Color(0f, 0f, 0f, 0f), actTimeAnim / timeAnim);
            yield return null;
        }
        if (MustReviveMenu)
        {
            MainMenu.Instance.enabled = true;
            MustReviveMenu = false;
        }
    }

    public void Show()
    {
        Visible = true;

        SeenByPlayer = true; //don't put in the savefile

        SaveLoad.SetInt("HasSeenDemoCompletion", 1);
        SaveLoad.Save();

        // Stagger: the start time is index × current delay, and delay shrinks by 0.01 after each
        // use, so screens start at 0, 0.19, 0.36 and 0.51 s.
        float delay = .2f;

        int indexTemp = 0;
        foreach (GameObject go in screens)
        {
            StartCoroutine(ShowElement(go, indexTemp * delay, endSize[indexTemp], endRotation[indexTemp]));
            delay -= .01f;
            indexTemp++;
        }

        StartCoroutine(ShowBackground());

        Sound.Manager.RioterWahou.Play();
    }
    public void Hide()
    {

        float delay = .2f;

        int indexTemp = 0;
        foreach (GameObject go in screens)
        {
            StartCoroutine(HideElement(go, indexTemp * delay, endSize[indexTemp]));
            delay -= .01f;
            indexTemp++;
        }

        StartCoroutine(HideBackground());
        // Visible is cleared at once while the animations keep running, which stops the Attack
        // check in Update.
        Visible = false;
    }

    /// <summary>
    /// Clears the background and screen scales immediately without coroutines, and leaves Visible
    /// unchanged.
    /// </summary>
    void InstantHide()
    {

        background.color = new Color(0, 0, 0, 0);
        foreach (GameObject go in screens)
        {
            endSize.Add(go.transform.localScale);
            go.transform.localScale = Vector3.zero;
        }
    }
}
