using UnityEngine;
using Vectrosity;

/// <summary>
/// Draws a smooth curve through the nodes; bezierNodes stores 3 entries per segment plus the last
/// node.
/// </summary>
public class MapPath : MonoBehaviour
{
    public Material lineMat;
    VectorLine _line;

    public Vector3[] nodes;

    [HideInInspector]
    public Vector3[] bezierNodes;

    public Vector3 GetPoint(int nodeNum, float t)
    {
        // Segment k starts at bezierNodes[3k] and uses the next three entries, so nodeNum ranges
        // from 0 to nodes.Length - 2.
        nodeNum *= 3;
        return CalculateBezierPoint(t, ref bezierNodes[nodeNum],
                                       ref bezierNodes[nodeNum + 1],
                                       ref bezierNodes[nodeNum + 2],
                                       ref bezierNodes[nodeNum + 3]);
    }

    public void Start()
    {
        CalculateBezierControlPoints(nodes, out bezierNodes);


        // Ten samples per segment plus the final endpoint, e.g. 4 nodes give 31 points.
        Vector3[] points = new Vector3[(nodes.Length - 1) * 10 + 1];
        for (int i = 0; i < nodes.Length - 1; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                float t = ((float) j) / 10;
                // Vector3.forward pushes the line back along z, behind the spaces.
                points[i * 10 + j] = GetPoint(i, t) + Vector3.forward;
            }    
        }

        points[points.Length - 1] = GetPoint(nodes.Length - 2, 1f) + Vector3.forward;

        _line = new VectorLine("MapPathLine", points, lineMat, 5f, LineType.Continuous);
        _line.Draw3DAuto();
    }

    /// <summary>
    /// Calculates a point on a bezier curve.
    /// </summary>
    /// <param name="t">A percentage of the way from the first node to the second node. 0.5 for exactly half way, 0 for first node, 1 for second node, 0.33 for 1/3rd of the way, etc.</param>
    /// <param name="node">A node number along the curve, counting from 0 to N - 1 where N is the number of nodes controlled by this path.</param>
    /// <returns>The point on the bezier curve.</returns>
	public static Vector3 CalculateBezierPoint(float t, int node, ref Vector3[] controlPoints)
    {
        node *= 3; // three nodes per node

        // call CalculateBezierPoint
        return CalculateBezierPoint(t, ref controlPoints[node],
                                       ref controlPoints[node + 1],
                                       ref controlPoints[node + 2],
                                       ref controlPoints[node + 3]);
    }

    /// <summary>
    /// Calculates a point on a bezier curve.
    /// </summary>
    /// <param name="t">A percentage of the way from the first node to the second node. 0.5 for exactly half way, 0 for first node, 1 for second node, 0.33 for 1/3rd of the way, etc.</param>
    /// <returns>The point on the bezier curve.</returns>
    public static Vector3 CalculateBezierPoint(float t, ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, ref Vector3 p3)
    {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        Vector3 p = uuu * p0; //first term
        p += 3 * uu * t * p1; //second term
        p += 3 * u * tt * p2; //third term
        p += ttt * p3; //fourth term

        return p;
    }

    public static void CalculateBezierControlPoints(Vector3[] nodes, out Vector3[] bezierNodes)
    {
        // Get the # of control points needed for a series of nodes
        // HINT: # control points = # nodes * 3 - 2
        bezierNodes = new Vector3[nodes.Length * 3 - 2];

        Vector3[] firstControlPoints; // The control points which will be left of the node
        Vector3[] secondControlPoints; // The control points which will be right of the node

        // Number of segments; at least two nodes are needed, or the arrays below are empty.
        int segmentCount = nodes.Length - 1;

        /*Calculate first Bezier control points
        Right hand side values need to be calculated here...
        Deal with first, last and middle knots individually.
         */

        float[] tmpA = new float[segmentCount];
        float[] tmpB = new float[segmentCount];
        float[] tmpC = new float[segmentCount];
        Vector3[] tmpR = new Vector3[segmentCount];

        // Left most segment
        tmpA[0] = 0;
        tmpB[0] = 2;
        tmpC[0] = 1;
        tmpR[0] = nodes[0] + 2 * nodes[1];

        // Internal segments
        for (int i = 1; i < segmentCount - 1; i++)
        {
            tmpA[i] = 1;
            tmpB[i] = 4;
            tmpC[i] = 1;
            tmpR[i] = 4 * nodes[i] + 2 * nodes[i + 1];
        }

        // Right most segment
        tmpA[segmentCount - 1] = 2;
        tmpB[segmentCount - 1] = 7;
        tmpC[segmentCount - 1] = 0;
        tmpR[segmentCount - 1] = 8 * nodes[segmentCount - 1] + nodes[segmentCount];

        // A single segment is a straight line: its first control point lies a third of the way.
        if (segmentCount == 1)
        {
            tmpB[0] = 3;
            tmpR[0] = 2 * nodes[0] + nodes[1];
        }

        // Solve Ax=b with the from of the Thomas algorithm
        // See http://mathworld.wolfram.com/TridiagonalMatrix.html for more information

        // Forward sub
        for (int i = 1; i < segmentCount; i++)
        {
            float temp = tmpA[i] / tmpB[i - 1];
            tmpB[i] = tmpB[i] - temp * tmpC[i - 1];
            tmpR[i] = tmpR[i] - temp * tmpR[i - 1];
        }

        firstControlPoints = new Vector3[segmentCount];
        firstControlPoints[segmentCount - 1] = tmpR[segmentCount - 1] / tmpB[segmentCount - 1];
        for (int i = segmentCount - 2; i >= 0; --i)
            firstControlPoints[i] = (tmpR[i] - tmpC[i] * firstControlPoints[i + 1]) / tmpB[i];

        // Back sub

        // Calculate second Bezier control points
        // Right hand side values
        secondControlPoints = new Vector3[segmentCount];
        for (int i = 0; i < segmentCount - 1; i++)
            secondControlPoints[i] = 2 * nodes[i + 1] - firstControlPoints[i + 1];
        // The last segment has no following point, so its second control point is the average of
        // the end node and its first control point.
        secondControlPoints[segmentCount - 1] = 0.5f * (nodes[segmentCount] + firstControlPoints[segmentCount - 1]);

        for (int i = 0; i < nodes.Length - 1; i++)
        {
            int index = i * 3;
            bezierNodes[index] = nodes[i];
            bezierNodes[index + 1] = firstControlPoints[i];
            bezierNodes[index + 2] = secondControlPoints[i];
            bezierNodes[index + 3] = nodes[i + 1];
        }
    }
}
