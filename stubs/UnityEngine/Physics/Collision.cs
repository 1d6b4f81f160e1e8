// Stand-in for UnityEngine's Collision (Unity's physics engine is not on this machine): what a Rigidbody's
// OnCollisionEnter message carries.
namespace UnityEngine
{
    public class Collision
    {
    }
}
