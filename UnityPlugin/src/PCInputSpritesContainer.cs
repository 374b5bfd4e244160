/*
 * Keeps a group of input-prompt sprites in place and visible only for keyboard control. In play
 * mode, Awake collects every InputSprite child and hides them. It then moves the object to its
 * stored default pose, or to a Japanese or Korean pose when that language is active and the pose
 * exists. Update then shows the sprites when the controller type switches to keyboard and hides
 * them on any other type. In the editor, Update records the default pose once and pins the object
 * to it. While a language edit flag is set, it records the current pose for that language instead.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

//Pour les sprites des boutons
[ExecuteInEditMode]
public class PCInputSpritesContainer : MonoBehaviour
{
    /// <summary>
    /// Starts at the enum's default value, so no refresh happens until the controller type first
    /// differs from it; until then, the sprites hidden in Awake stay hidden.
    /// </summary>
    internal ControllerInterface.ControllerType ControlType;
    InputSprite[] children;

    public Vector3 DefaultRotation;
    public Vector3 DefaultPosition;
    /// <summary>
    /// Set by the editor branch the first time it runs; while it is false, play mode keeps the
    /// scene position.
    /// </summary>
    public bool DefaultPositionSet;

    public Vector3 KoreanRotation;
    public Vector3 KoreanPosition;
    public bool EditKoreanPos;
    public bool HasKoreanPos;

    public Vector3 JapanesePosition;
    public Vector3 JapaneseRotation;
    public bool EditJapanesePos;
    public bool HasjapanesePos;

    void Awake()
    {
        if (!Application.isPlaying)
            return;

        //On récupère les sprites

        children = GetComponentsInChildren<InputSprite>(true);//includeInactive true pour récupérer tous les sprites

        foreach (InputSprite sprite in children)
        {
            sprite.gameObject.SetActive(false);
        }

        //Position preset
        if (DefaultPositionSet)
        {
            transform.position = DefaultPosition;
            transform.rotation = Quaternion.Euler(DefaultRotation);
        }

        if (Glossary.Language == Glossary.LanguageGlossary.Japanese && HasjapanesePos)
        {
            transform.position = JapanesePosition;
            transform.rotation = Quaternion.Euler(JapaneseRotation);
        }

        if (Glossary.Language == Glossary.LanguageGlossary.Korean && HasKoreanPos)
        {
            transform.position = KoreanPosition;
            transform.rotation = Quaternion.Euler(KoreanRotation);
        }
    }

    void Update()
    {
        if (Application.isPlaying)
        {
            if (ControllerInterface.Instance.controllerType != ControlType)
            {
                ControlType = ControllerInterface.Instance.controllerType;

                foreach (InputSprite sprite in children)
                {
                    sprite.gameObject.SetActive(ControlType == ControllerInterface.ControllerType.Keyboard);
                    if (ControlType == ControllerInterface.ControllerType.Keyboard)
                    {
                        sprite.lateUpdate = true;
                    }
                }
            }
        }
        else //Editor mode
        {
            if (!DefaultPositionSet)
            {
                DefaultPositionSet = true;
                DefaultPosition = transform.position;
                DefaultRotation = transform.rotation.eulerAngles;
            }
            else
                if (!EditJapanesePos && !EditKoreanPos)
            {
                transform.position = DefaultPosition;
                transform.rotation = Quaternion.Euler(DefaultRotation);
            }

            if (EditJapanesePos)
            {
                // If the object is still at the default pose, editing has just started, so it
                // jumps to the saved pose before the current transform is recorded each frame.
                if (HasjapanesePos && transform.position == DefaultPosition && transform.rotation == Quaternion.Euler(DefaultRotation))
                {
                    transform.position = JapanesePosition;
                    transform.rotation = Quaternion.Euler(JapaneseRotation);
                }
                HasjapanesePos = true;
                JapanesePosition = transform.position;
                JapaneseRotation = transform.rotation.eulerAngles;
            }

            if (EditKoreanPos)
            {
                if (HasKoreanPos && transform.position == DefaultPosition && transform.rotation == Quaternion.Euler(DefaultRotation))
                {
                    transform.position = KoreanPosition;
                    transform.rotation = Quaternion.Euler(KoreanRotation);
                }
                HasKoreanPos = true;
                KoreanPosition = transform.position;
                KoreanRotation = transform.rotation.eulerAngles;
            }
        }

    }
}
