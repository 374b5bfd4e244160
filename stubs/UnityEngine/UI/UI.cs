// Part of the plain stand-in of the Unity engine: the UI components (nothing is drawn; they keep the values set on them).
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Material m_Material;
        [NonSerialized] Material defaultMaterial;

        public Color color { get; set; } = Color.white;
        public Material material
        {
            // When no material is set, each graphic here makes and keeps its own blank material,
            // whereas Unity gives every such graphic the one shared default UI material.
            get { return m_Material != null ? m_Material : defaultMaterial ?? (defaultMaterial = new Material()); }
            set { m_Material = value; }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public bool resizeTextForBestFit { get; set; }
    }

    public class Image : Graphic
    {
        public enum FillMethod { Horizontal = 0, Radial360 = 4 }

        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }
}
