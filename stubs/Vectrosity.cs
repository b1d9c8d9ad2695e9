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
            List<Vector2> screen = new List<Vector2>();
            foreach (Vector2 p in points2)
            {
                if (drawTransform == null) { screen.Add(p); }
                else { screen.Add(new Vector2(p.x * drawTransform.localScale.x + drawTransform.position.x, p.y * drawTransform.localScale.y + drawTransform.position.y)); }
            }
            drawn[name] = screen;
        }
    }
}
