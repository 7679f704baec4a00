// What the scene builders share: objects, UI objects, sprites, colliders, assets and serialized
// fields, made as Unity's loader would make them from the editor's data. Art is a blank placeholder.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class Make
	{
		public static GameObject Go(string name, Transform parent = null, Vector3 local = default, bool active = true, string tag = null)
		{
			var go = new GameObject(name);
			// Parenting with worldPositionStays false, so the local position set next is measured
			// from the parent.
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = local;
			if (tag != null) go.tag = tag;
			// Activation comes last; with active false, components the caller adds afterwards do
			// not run Awake until the object is activated.
			go.SetActive(active);
			return go;
		}

		public static GameObject UI(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			// RectTransform replaces the plain Transform, making this a UI object before it is
			// parented.
			go.AddComponent<RectTransform>();
			if (parent != null) go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}
		public static Image Img(string name, Transform parent, bool active = true) => UI(name, parent, active).AddComponent<Image>();
		public static Text Txt(string name, Transform parent, string text = null)
		{
			var t = UI(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>
		/// A 100-pixel texture at 100 pixels per unit gives a sprite 1 by 1 world units, pivoted at
		/// its centre.
		/// </summary>
		public static Sprite Blank() => UnityEngine.Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f);

		public static SpriteRenderer Sprite(GameObject go)
		{
			var r = go.AddComponent<SpriteRenderer>();
			r.sprite = Blank();
			return r;
		}

		public static GameObject Box(GameObject go, float width, float height, bool trigger = true)
		{
			var box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			box.isTrigger = trigger;
			// Returns the object, not the collider, so Sprited can return it directly.
			return go;
		}

		/// <summary>A sprite with a trigger box, at a world position.</summary>
		public static GameObject Sprited(string name, Vector3 position, float width, float height, Transform parent = null, string tag = null)
		{
			var go = Go(name, parent, default, true, tag);
			// Set after parenting as a world position, so the parent's own position does not shift
			// it.
			go.transform.position = position;
			Sprite(go);
			return Box(go, width, height);
		}

		public static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
		{
			// CreateInstance runs the asset's Awake and OnEnable before the fields below are set.
			var a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			Set(a, fields);
			return a;
		}

		public static T Set<T>(T target, params (string field, object value)[] fields)
		{
			foreach (var (f, v) in fields) Host.SetField(target, f, v);
			return target;
		}

		/// <summary>A popup prefab: a UI object with its controller, built by build.</summary>
		public static T Popup<T>(string name, Action<GameObject, T> build = null) where T : PopupController
		{
			// Filled only inside the callback; the result relies on Host.Prefab having run it
			// before returning.
			T c = null;
			Host.Prefab(name, go =>
			{
				go.AddComponent<RectTransform>();
				c = go.AddComponent<T>();
				c.AppearSoundId = "popup_appear";
				c.CloseSoundId = "popup_close";
				// These defaults go in before build runs, so build can override them.
				Set(c, ("_closeOnBack", true), ("_id", name));
				build?.Invoke(go, c);
			});
			return c;
		}
	}
}
