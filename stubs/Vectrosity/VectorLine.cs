// Stand-in for the Vectrosity line-drawing library (not on this machine): a VectorLine keeps its points, material,
// width and type; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous
    }

    public class VectorLine
    {
        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
        {
            this.name = name;
            points3 = new List<Vector3>(points);
            this.material = material;
            lineWidth = width;
            this.lineType = lineType;
        }

        public string name;
        public List<Vector3> points3;
        public Material material;
        public float lineWidth;
        public LineType lineType;
        // Set by Draw3DAuto: the line would be redrawn in 3D every frame.
        public bool isAutoDrawing3D;

        public void Draw3DAuto()
        {
            isAutoDrawing3D = true;
        }
    }
}
