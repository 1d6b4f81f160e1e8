// Stand-in for UnityEngine.UI's Slider (Unity is not on this machine): the value the game sets.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public float value { get; set; }
    }
}
