// Stand-in for UnityEngine's asset types (Unity is not on this machine): blank placeholders with a name;
// TextAsset carries its file's text.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class Material : Object
    {
    }

    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text)
        {
            _text = text ?? "";
        }

        public string text
        {
            get { return _text; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
