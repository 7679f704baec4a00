// Stand-in for Unity's UI mesh effects (UnityEngine.UI: BaseMeshEffect, Shadow, Outline,
// VertexHelper; and UIVertex; Unity's UI is not rebuilt): no mesh is built, so a VertexHelper's
// stream is empty and effects change no picture.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		private readonly List<UIVertex> _vertices = new List<UIVertex>();
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(_vertices); }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		protected Graphic graphic => GetComponent<Graphic>();
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		public override void ModifyMesh(VertexHelper vh) { }
	}

	public class Outline : Shadow { }
}
