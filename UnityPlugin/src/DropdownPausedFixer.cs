/*
 * At Awake, adds an EventTrigger listener for Select. When time is paused (timeScale 0), it
 * destroys this object's child named "Dropdown List".
 */
using UnityEngine;
using UnityEngine.EventSystems;

class DropdownPausedFixer : MonoBehaviour
{

    void Awake()
    {
        var trigger = gameObject.AddComponent<EventTrigger>();
        var clickEvent = new EventTrigger.TriggerEvent();
        clickEvent.AddListener((eventData) => { Fix(eventData); });
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = clickEvent, eventID = EventTriggerType.Select };
        if (trigger.triggers == null)
            trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();

        trigger.triggers.Add(entry);

    }

    public void Fix(BaseEventData eventData)
    {
        if (Time.timeScale == 0)
        {
            // A plain name with no slash makes Find search only direct children.
            Transform FoundList = transform.Find("Dropdown List");
            if (FoundList)
            {
                Destroy(FoundList.gameObject);
            }
        }
    }
}
