/*
 * On Awake, fills each Text from the glossary key at the same index, so CorrespondingKeys must
 * align with TextsToTranslate and be at least as long.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTranslator : MonoBehaviour {

    public Text[] TextsToTranslate;
    public string[] CorrespondingKeys;

    // Use this for initialization
    void Start() {
    }

    void Awake() {
        for (int i = 0; i < TextsToTranslate.Length; i++)
            Glossary.GetWithFont(CorrespondingKeys[i], TextsToTranslate[i], Glossary.GlossaryEntry.Any);
    }
}
