// Stand-in for UnityEngine's 2D rendering (Unity is the host and is not rebuilt): sprites,
// renderers and the camera keep their state only (nothing is drawn). The camera maps screen to
// world plainly: orthographic, the screen centre at the camera's position, orthographicSize half
// the screen height in world units. Gizmos draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
		public Vector3 extents => size * 0.5f;
	}

	/// <summary>A rectangle of a texture; the host makes one with Sprite.Create (pivot 0..1 of the rect).</summary>
	public class Sprite : Object
	{
		private Texture2D _texture;
		private Rect _rect;
		private Vector2 _pivot;
		private float _pixelsPerUnit;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { _texture = texture, _rect = rect, _pivot = pivot, _pixelsPerUnit = pixelsPerUnit };
		public Texture2D texture => _texture;
		public Rect rect => _rect;
		public float pixelsPerUnit => _pixelsPerUnit;
		/// <summary>Bounds in the sprite's own space, in world units around its pivot.</summary>
		public Bounds bounds => new Bounds(new Vector3((0.5f - _pivot.x) * _rect.width, (0.5f - _pivot.y) * _rect.height) / _pixelsPerUnit,
			new Vector3(_rect.width, _rect.height) / _pixelsPerUnit);
	}

	public class Renderer : Component
	{
		private bool _enabled = true;
		public bool enabled { get => _enabled; set => _enabled = value; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		/// <summary>World bounds: the local bounds moved and scaled by the transform (rotation ignored).</summary>
		public Bounds bounds
		{
			get
			{
				var local = LocalBounds;
				var s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(local.center), new Vector3(Math.Abs(local.size.x * s.x), Math.Abs(local.size.y * s.y), Math.Abs(local.size.z * s.z)));
			}
		}
		internal virtual Bounds LocalBounds => default;
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Color color { get => m_Color; set => m_Color = value; }
		internal override Bounds LocalBounds => m_Sprite != null ? m_Sprite.bounds : default;
	}

	public class TrailRenderer : Renderer { }

	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
		public float orthographicSize { get; set; } = 5f;
		public float aspect => Screen.width / (float)Screen.height;
		private float UnitsPerPixel => 2f * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(Screen.width / 2f + (p.x - c.x) / UnitsPerPixel, Screen.height / 2f + (p.y - c.y) / UnitsPerPixel, p.z - c.z);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
