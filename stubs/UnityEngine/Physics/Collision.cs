// Stand-in for UnityEngine's Collision (Unity's physics engine is not on this machine): what a Rigidbody's
// OnCollisionEnter message carries.
namespace UnityEngine
{
    public class Collision
    {
        public Collision(Vector3 relativeVelocity)
        {
            this.relativeVelocity = relativeVelocity;
        }

        public Vector3 relativeVelocity { get; private set; }
    }
}
