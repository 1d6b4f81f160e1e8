// Stand-in for UnityEngine.ScriptableObject (Unity is not on this machine): data assets; OnEnable runs when
// one is loaded or instantiated.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal void Enable()
        {
            Messages.Call(this, "OnEnable");
        }
    }
}
