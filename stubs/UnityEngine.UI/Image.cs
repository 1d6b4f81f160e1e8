// Stand-in for UnityEngine.UI's Image (Unity is not on this machine): the sprite a UI element shows and its colour.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] Sprite _sprite;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }
    }
}
