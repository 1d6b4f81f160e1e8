/*
 * Loads scripted dialogs from one XML resource and plays them in a test scene. Dialog parses the
 * element with a given id into an ordered list of Line steps. It also builds a name-to-sprite
 * table from a per-id sprite asset plus background sprites, and callers step through the lines
 * with Reset, PeekNextLine and NextLine. DialogTest keeps a static index into the dialog ids,
 * hands that dialog to DialogUI.Show, and shifts the index before calling GM.AM.ReloadLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Xml;

public class Dialog {
    public string id;
    /// <summary>
    /// -1 means nothing has been handed out yet, so the next NextLine returns lines[0].
    /// </summary>
    private int currentLine;
    public List<Line> lines;
    public int numLines;
    public List<string> backgrounds;
    public Dictionary<string, Sprite> spriteLookup;
    public Dictionary<string, AudioClip>audioClips;
    //---------
    //Init
    //---------
    public Dialog(string ID){
        if(_dialogsXml == null){
            InitializeDialogLibrary();
        }
        
        id = ID;
        FromXml(_dialogsXml.SelectSingleNode("Dialogs/Dialog[@id='" + id + "']"));

        spriteLookup = new Dictionary<string, Sprite>();
        DialogSpriteLibrary lib = Resources.Load<DialogSpriteLibrary>("DialogSpriteLibraries/" + id);
        // The two arrays are paired by index; a repeated name keeps the later sprite.
        for(int i = 0; i < lib.sprites.Length; i++){
            spriteLookup[lib.spriteNames[i]] = lib.sprites[i];
        }

        // Backgrounds missing from the library are loaded by name from DialogBackgrounds.
        foreach(string bg in backgrounds){
            if(!spriteLookup.ContainsKey(bg)){
                spriteLookup[bg] = Resources.Load<Sprite>("DialogBackgrounds/" + bg);
            }
        }
    }

    //---------
    //Libraries
    //---------
    private static XmlDocument _dialogsXml = null;
    /// <summary>
    /// Runs once on first use; the parsed document is static and shared by every Dialog and by
    /// GetDialogLibraryIDs.
    /// </summary>
    private static void InitializeDialogLibrary(){
        TextAsset data = Resources.Load<TextAsset>("Dialogs/Dialogs");
        _dialogsXml = new XmlDocument();
        _dialogsXml.LoadXml(data.text);
    }
    public static List<string> GetDialogLibraryIDs(){
        if(_dialogsXml == null){
            InitializeDialogLibrary();
        }

        List<string> ids = new List<string>();
        foreach (XmlNode node in _dialogsXml.SelectNodes("Dialogs/Dialog")){
            ids.Add(node.Attributes["id"].Value);
        }

        return ids;
    }

    //---------
    //General
    //---------
    public void Reset(){
        currentLine = -1;
    }
    public Line PeekNextLine() {
        // Looks ahead without moving currentLine; returns null at the end or when the dialog is
        // empty.
        if (numLines <= 0 || currentLine + 1 >= numLines) return null;
        return (lines[currentLine + 1]);
    }
    public Line NextLine(){
        if(numLines <= 0) return null;

        // With two lines, calls return lines[0], then lines[1], then null with currentLine back at
        // -1, so the next call starts over.
        currentLine++;

        if(currentLine >= numLines){
            currentLine = -1;
            return null;
        }

        return(lines[currentLine]);
    }

    //---------
    //Parsing
    //---------
    private void FromXml(XmlNode dialogNode){
        currentLine = -1;
        numLines = 0;

        this.audioClips = new Dictionary<string, AudioClip>();
        this.backgrounds = new List<string>();

        //Add background to list
        this.backgrounds.Add(dialogNode.Attributes["background"].Value);

        this.lines = new List<Line>(dialogNode.ChildNodes.Count);

        // The XPath union yields matches in document order, so steps keep the script's order
        // whatever their kind.
        foreach(XmlNode childNode in dialogNode.SelectNodes("Line|LineLeft|LineRight|HideLeft|HideRight|Sound|AnimationLeft|AnimationRight|SwapBackground")){
            int side = 0;

            // side is -1 for names ending in Left, 1 for Right, and 0 for Line, Sound and
            // SwapBackground.
            if (childNode.Name.EndsWith("Left")) side = -1;
            else if (childNode.Name.EndsWith("Right")) side = 1;

            switch(childNode.Name){
                case "Line": case "LineLeft": case "LineRight":
                    string portrait = childNode.Attributes["portrait"] != null ? childNode.Attributes["portrait"].Value : string.Empty;
                    string expression = childNode.Attributes["expression"] != null ? childNode.Attributes["expression"].Value : string.Empty;

                    AudioClip vo;
                    // The voice clip's resource name is the line's own text; with VO off, vo stays
                    // null and DialogUI plays its typing sound instead.
                    if(SoundManager.VOEnabled){
                        vo = Resources.Load<AudioClip>("DialogVO/" + childNode.InnerText);
                        if (vo == null) Debug.LogError("Missing Dialog VO: " + childNode.InnerText);
                    }
                    else vo = null;

                    // The attribute's presence alone sets instant; its value is never read.
                    bool instant = childNode.Attributes["instant"] != null;

                    Line line = new Line(Line.Type.Text){
                        name = childNode.Attributes["name"].Value,
                        content = childNode.InnerText,
                        portrait = portrait,
                        expression = expression,
                        vo = vo,
                        instant = instant,
                        side = side
                    };

                    this.lines.Add(line);
                break;

                case "HideLeft":
                case "HideRight":
                    Line lineHide = new Line(Line.Type.Hide){
                        side = side
                    };

                    this.lines.Add(lineHide);
                break;

                case "Sound":
                    //Sound
                    Line lineSfx = new Line(Line.Type.Sound){
                        content = childNode.Attributes["id"].Value
                    };

                    this.lines.Add(lineSfx);
                    // Loading here turns playback into a dictionary lookup in DialogUI.
                    PreloadAudioClip(lineSfx.content);
                break;

                case "AnimationLeft":
                case "AnimationRight":
                    Line lineAnimation = new Line(Line.Type.Animation){
                        content = childNode.Attributes["type"].Value,
                        side = side
                    };

                    this.lines.Add(lineAnimation);
                break;

                case "SwapBackground":
                    Line lineSwapBackground = new Line(Line.Type.SwapBackground){
                        content = childNode.Attributes["background"].Value
                    };

                    this.lines.Add(lineSwapBackground);
                    // Collected so the constructor can load this background's sprite before play.
                    this.backgrounds.Add(lineSwapBackground.content);
                break;
            }
            numLines++;
        }
    }

    private void PreloadAudioClip(string name)
    {
        if (!audioClips.ContainsKey(name))
        {
            // Ids starting with Music_ load from Music and all others from Effects; a repeated id
            // keeps its first clip.
            if(name.StartsWith("Music_")) audioClips.Add(name, Resources.Load<AudioClip>("Music/" + name));
            else audioClips.Add(name, Resources.Load<AudioClip>("Effects/" + name));
        }
    }

    //---------
    //Child Class
    //---------
    public class Line{
        public enum Type{
            Text = 0,
            Hide = 1,
            Sound = 2,
            Animation = 3,
            SwapBackground = 4
        }

        public readonly Type type;
        public string name;
        public string content;
        public string portrait;
        public string expression;
        public AudioClip vo;
        public bool instant;
        public int side;

        public Line(Type type){
            this.type = type;
        }
    }
}

public class DialogTest : MonoBehaviour {
    public Text currentText;

    /// <summary>
    /// Static, so unlike the instance fields it is kept for the life of the app and read again by
    /// each new DialogTest.
    /// </summary>
    private static int dialog = 0;
    private bool _shown = false;
    private List<string> dialogIDs;
    private DialogUI dialogUI;

    public void Awake(){
        dialogUI = FindObjectOfType<DialogUI>();
        dialogIDs = Dialog.GetDialogLibraryIDs();

        currentText.text = "Current Dialog:\n\n" + dialogIDs[dialog];
    }

    public void Update(){
        // Opens the dialog once, half a second after the level loads.
        if(!_shown && Time.timeSinceLevelLoad > 0.5f) {
            _shown = true;

            StartCoroutine(dialogUI.Show(new Dialog(dialogIDs[dialog])));
        }
    }

    public void NextDialog(){
        dialog++;
        if(dialog >= dialogIDs.Count){
            // With three ids, index 2 becomes 3 and wraps to 0.
            dialog -= dialogIDs.Count;
        }

        // Stops Update on this instance from opening a dialog before the level call.
        _shown = true;

        GM.AM.ReloadLevel();
    }

    public void PrevDialog(){
        dialog--;
        if(dialog < 0){
            // With three ids, index 0 becomes -1 and wraps to 2.
            dialog += dialogIDs.Count;
        }

        _shown = true;

        GM.AM.ReloadLevel();
    }

    public void Exit(){
        GM.AM.LoadLevel("Title");
    }
}
