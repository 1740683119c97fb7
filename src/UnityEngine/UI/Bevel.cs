/*
 * Adds two offset copies of a graphic's vertices, one in highlightColor and one in effectColor, on
 * opposite diagonals.
 */
namespace UnityEngine.UI
{
    using System.Collections.Generic;

    [AddComponentMenu("UI/Effects/Bevel", 15)]
    public class Bevel : Shadow
    {
        [SerializeField]
        private Color highlightColor;

        protected Bevel()
        {
        }

        public void ModifyVertices(List<UIVertex> verts)
        {
            if (!this.IsActive())
                return;

            int start = 0;
            int end = verts.Count;
            // With effectDistance (2, 3), the highlight pass offsets by (-2, 3) and the shadow
            // pass by (2, -3).
            this.ApplyShadow(verts, highlightColor, start, verts.Count, -effectDistance.x, effectDistance.y);

            // The second pass covers the vertices the first appended: with 4 vertices, 0–4 and
            // then 4–8.
            start = end;
            this.ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);

        }
    }
}
