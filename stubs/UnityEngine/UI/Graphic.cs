// Stand-in for Unity's UI graphics (UnityEngine.UI: Graphic, Image, RawImage, Text; and the
// Canvas; Unity's UI is not rebuilt): they keep their state (sprite, texture, text, colour, fill)
// and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public virtual Texture mainTexture => null;
		public virtual void SetVerticesDirty() { } // no mesh is built, so there is nothing to rebuild
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;
		private Sprite _override;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Sprite overrideSprite { get => _override != null ? _override : m_Sprite; set => _override = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
		/// <summary>Sizes the rect to the shown sprite's pixels (at 100 pixels per unit of the canvas).</summary>
		public void SetNativeSize()
		{
			var s = overrideSprite;
			if (s != null && rectTransform != null) rectTransform.sizeDelta = s.rect.size * (100f / s.pixelsPerUnit);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
		public override Texture mainTexture => m_Texture;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}
}
