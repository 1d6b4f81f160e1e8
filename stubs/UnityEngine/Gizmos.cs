// Stand-in for UnityEngine.Gizmos (Unity is not on this machine): editor drawing, which does nothing here.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
