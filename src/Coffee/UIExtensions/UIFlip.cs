/*
 * Mirrors a UI graphic's mesh by negating each vertex's local x and/or y whenever the graphic
 * rebuilds its mesh; the two serialized flags choose the axes, and the property setters only store
 * the flag.
 */
using UnityEngine;

namespace Coffee.UIExtensions
{
    [RequireComponent(typeof(UnityEngine.UI.Graphic))]
    [DisallowMultipleComponent]
    public class UIFlip : UnityEngine.UI.BaseMeshEffect
    {
        [SerializeField]
        bool m_Horizontal;
        [SerializeField]
        bool m_Veritical;

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Veritical; }
            set { m_Veritical = value; }
        }

        public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
        {
            var rectTransform = graphic.rectTransform;

            UIVertex vertex = new UIVertex();
            Vector3 position = Vector3.zero;
            var rect = rectTransform.rect;
            var pivot = rect.center;
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                position = vertex.position;
                // Local vertex positions are measured from the RectTransform pivot, so negating
                // reflects about the pivot; with a horizontal flip, a vertex at (50, 20) becomes
                // (-50, 20).
                vertex.position = new Vector3(
                    m_Horizontal ? -position.x : position.x,
                    m_Veritical ? -position.y : position.y);
                // UIVertex is a struct filled by value, so the changed copy has to be written back
                // or the flip is lost.
                vh.SetUIVertex(vertex, i);
            }
        }
    }
}
