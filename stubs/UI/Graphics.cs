// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, MaskableGraphic, Image, RawImage),
// written for this port. Nothing is drawn; the graphics keep their state.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;
        [NonSerialized] private Material defaultMaterial;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        // Each graphic without a material of its own gets its own default one.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : (defaultMaterial ??= new Material(Shader.Find("UI/Default")));
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }
}
