// Stand-in for the Vectrosity line-drawing library (not on this machine): a VectorLine takes its points, material,
// width and type but keeps none of them; nothing is drawn.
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
        }

        // Would redraw the line in 3D every frame; nothing is drawn here.
        public void Draw3DAuto()
        {
        }
    }
}
