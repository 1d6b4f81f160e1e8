// Stand-in for UnityEngine.Events' UnityAction delegates (Unity is not on this machine).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
}
