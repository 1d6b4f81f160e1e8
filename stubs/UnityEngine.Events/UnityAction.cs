// Stand-in for UnityEngine.Events' UnityAction delegate (Unity is not on this machine).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
