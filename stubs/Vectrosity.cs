// Stand-in for Vectrosity's VectorLine: nothing is rendered here, so Draw() works out where each
// point lands through drawTransform (scale, then position) and keeps those points in
// VectorLine.drawn, by line name, for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
    }

    public class VectorLine
    {
        public static Dictionary<string, List<Vector2>> drawn = new Dictionary<string, List<Vector2>>();
        private string name;
        public List<Vector2> points2;
        public Transform drawTransform;

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType)
        {
            this.name = name;
            points2 = points;
        }

        public void Draw()
        {
            Vector3 scale = drawTransform == null ? new Vector3(1f, 1f, 1f) : drawTransform.localScale;
            Vector3 position = drawTransform == null ? new Vector3() : drawTransform.position;
            List<Vector2> screen = new List<Vector2>();
            foreach (Vector2 p in points2) { screen.Add(new Vector2(p.x * scale.x + position.x, p.y * scale.y + position.y)); }
            drawn[name] = screen;
        }
    }
}
