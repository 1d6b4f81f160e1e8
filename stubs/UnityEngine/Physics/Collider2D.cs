// Stand-in for UnityEngine's 2D colliders (Unity's physics engine is not on this machine): shapes with world bounds;
// nothing collides.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        // World-space axis-aligned box around the shape.
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        // In the GameObject's local units; the prefab fills them.
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;

        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
                for (int i = 0; i < 4; i++)
                {
                    var local = new Vector3(offset.x + size.x * ((i & 1) == 0 ? -0.5f : 0.5f),
                                            offset.y + size.y * ((i & 2) == 0 ? -0.5f : 0.5f), 0f);
                    Vector3 p = transform.TransformPoint(local);
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0f);
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0f);
                }
                // A 2D shape is flat: its bounds sit at the transform's depth with no thickness.
                float z = transform.position.z;
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, z),
                                  new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }
    }
}
