/*
 * A UI mesh effect that stores top and bottom colours, an effect colour and an offset distance.
 * The colour and distance setters mark the graphic's vertices dirty so Unity rebuilds the mesh on
 * its next UI update. ApplyOutline duplicates groups of four vertices, recolours and shifts each
 * copy, and inserts the copies ahead of their originals. ModifyMesh does nothing while the
 * component is inactive; otherwise it reads the graphic's vertex stream into a fresh list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/TextGradient")]

public class TextGradient : BaseMeshEffect
{
    [SerializeField] private bool m_Precise = false;
    [SerializeField] private Color32 topColor = Color.white;
    [SerializeField] private Color32 bottomColor = Color.black;
    [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
    [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);

    public Color effectColor
    {
        get { return m_EffectColor;}
        set
        {
            m_EffectColor = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    /// <summary>
    /// Each axis is clamped to the range -600 to 600, so setting (700, -800) stores (600, -600).
    /// Assigning the current value again returns early and does not dirty the mesh.
    /// </summary>
    public Vector2 effectDistance
    {
        get { return m_EffectDistance;}
        set
        {
            if (value.x > 600) {
                value.x = 600;
            }

            if (value.x < -600) {
                value.x = -600;
            }

            if (value.y > 600) {
                value.y = 600;
            }

            if (value.y < -600) {
                value.y = -600;
            }

            if (m_EffectDistance == value) {
                return;
            }

            m_EffectDistance = value;

            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    /// <summary>
    /// The first group read starts at (num - 1) * 4, so num = 2 starts at vertex 4. After four
    /// copies are inserted, start moves forward by num * 4 + 4, which is 12 when num = 2. The loop
    /// ends when start reaches the list's current length, or after as many passes as the list
    /// originally had vertices.
    /// </summary>
    protected void ApplyOutline(List<UIVertex> verts, Color32 color, int num, float x, float y)
    {
        var originalCount = verts.Count;

        int start = (num - 1) * 4; //输出的起点
        for (int i = 0; i < originalCount; i++)
        {
            if (start >= verts.Count)
                break;
            var v1 = verts[start];
            var v2 = verts[start + 1];
            var v3 = verts[start + 2];
            var v4 = verts[start + 3];
            //verts[i]这组点则是要进行绘制，先进行颜色及位置处理
            v1.color = color;
            v2.color = color;
            v3.color = color;
            v4.color = color;

            v1.position += new Vector3(x, y);
            v2.position += new Vector3(x, y);
            v3.position += new Vector3(x, y);
            v4.position += new Vector3(x, y);
            //将处理好的UI顶点插入List中，注意插入数据需要指定索引
            verts.Insert(start, v1);
            verts.Insert(start, v2);
            verts.Insert(start, v3);
            verts.Insert(start, v4);

            start += num * 4 + 4;
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;
        
        // Only a local copy of the stream is built here, and only while the component is active.
        List<UIVertex> vertexes = new List<UIVertex>();
        vh.GetUIVertexStream(vertexes);
    }
}
