// Stand-in for UnityEngine.UI's Text (Unity is not on this machine): the string a UI label shows and its font settings.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] string _text = "";
        [SerializeField] Font _font;
        [SerializeField] int _fontSize = 14;
        [SerializeField] float _lineSpacing = 1f;
        [SerializeField] bool _supportRichText = true;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Font font
        {
            get { return _font; }
            set { _font = value; }
        }

        public int fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public float lineSpacing
        {
            get { return _lineSpacing; }
            set { _lineSpacing = value; }
        }

        public bool supportRichText
        {
            get { return _supportRichText; }
            set { _supportRichText = value; }
        }
    }
}
