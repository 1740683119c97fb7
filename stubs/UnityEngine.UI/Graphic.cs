// Stands in for Unity UI's drawn elements (Graphic, Text, Image): they hold what is set; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        Material m_Material;
        /// <summary>
        /// Unity returns the shared default UI material without storing it; this stub makes a new
        /// one for each Graphic and keeps it.
        /// </summary>
        public virtual Material material { get => m_Material != null ? m_Material : (m_Material = new Material("Default UI Material")); set => m_Material = value; }
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font { get; set; }
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite { get; set; }
        Sprite m_OverrideSprite;
        public Type type;

        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : sprite; set => m_OverrideSprite = value; }

        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s != null && rt != null)
                rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }
}
