// Part of the plain stand-in of the Unity engine: the OnMouse* messages, sent as Unity sends them to the collider
// under the mouse, found by the main camera's ray.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static GameObject mouseOver, mouseDownOn;

        static partial void SendMouseEvents()
        {
            Camera cam = Camera.main;
            GameObject hit = null;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit h, cam.farClipPlane))
                hit = h.collider.gameObject;
            if (mouseOver != hit)
            {
                if (mouseOver) SendToObject(mouseOver, "OnMouseExit");
                if (hit) SendToObject(hit, "OnMouseEnter");
                mouseOver = hit;
            }
            if (hit) SendToObject(hit, "OnMouseOver");
            if (hit && Input.GetMouseButtonDown(0))
            {
                mouseDownOn = hit;
                SendToObject(hit, "OnMouseDown");
            }
            else if (mouseDownOn && Input.GetMouseButton(0)) SendToObject(mouseDownOn, "OnMouseDrag");
            else if (mouseDownOn) { SendToObject(mouseDownOn, "OnMouseUp"); mouseDownOn = null; }
        }
    }
}
