/*
 * Provides localized strings through a singleton built eagerly by a static initializer, whose
 * constructor loads everything. Load picks the language from the saved preference, falling back to
 * a code derived from the system language, then sets font settings and reads a JSON translations
 * resource. Row 0 of that JSON defines the language list: its keys are language codes and its
 * values are display names. Every row with a non-empty KEY maps that key to its text in the
 * current language. Setting Language saves the choice and reloads all of this.
 */
using System.Collections.Generic;

using UnityEngine;

using LitJson;

public class LanguageManager
{
    private LanguageManager ()
    {
        Load ();
    }

    private static readonly LanguageManager _instance = new LanguageManager ();

    public static LanguageManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #region Public Properties / Fields
    public string Language
    {
        get { return _language; }
        // Load reads the language back from PlayerPrefs, so the value just saved is the one it
        // uses.
        set {
            _language = value;
            PlayerPrefs.SetString("Language", _language);
            Load();
        }
    }

    /// <summary>
    /// Column names of row 0 in JSON order; LanguageNames is parallel to it by index.
    /// </summary>
    public List<string> Languages
    {
        get;
        private set;
    }

    public List<string> LanguageNames {
        get;
        private set;
    }

    public FontSettings localizedFontSettings;

    #endregion

    #region Langauge Management
    /// <summary>
    /// Unlisted system languages, English included, fall back to "EN".
    /// </summary>
    private string GetSystemLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                return "ZH";

            case SystemLanguage.French:
                return "FR";

            case SystemLanguage.Italian:
                return "IT";

            case SystemLanguage.Japanese:
                return "JA";

            case SystemLanguage.Korean:
                return "KO";

            case SystemLanguage.Portuguese:
                return "PT";

            case SystemLanguage.Russian:
                return "RU";

            case SystemLanguage.Spanish:
                return "ES";

            case SystemLanguage.Turkish:
                return "TR";
        }

        return "EN";
    }

    public FontSettings LoadLocalizedFontSettings(string lang)
    {
        FontSettings fs = new FontSettings();
        // Only ZH and JA set needsReset; the default case leaves font null.
        fs.needsReset = false;
        switch (lang)
        {
            case "ZH":
                fs.fontSize = 0.9f;
                fs.lineSpacing = 0.7f;
                fs.font = Resources.Load<Font>("LocalizedFonts/Chinese_NotoSansHans-Bold");
                fs.needsReset = true;
                break;
            case "JA":
                fs.fontSize = 0.8f;
                fs.lineSpacing = 0.4f;
                fs.font = Resources.Load<Font>("LocalizedFonts/Japan");
                fs.needsReset = true;
                break;
            case "KO":
                fs.fontSize = 1.3f;
                fs.lineSpacing = 0.7f;
                fs.font = Resources.Load<Font>("LocalizedFonts/Korean");
                break;
            case "RU":
            case "TR":
                fs.fontSize = 1.0f;
                fs.lineSpacing = 0.7f;
                fs.font = Resources.Load<Font>("LocalizedFonts/FREDFREDBURGER-BOLD");
                break;
            default:
                fs.fontSize = 1.0f;
                fs.lineSpacing = 1f;
                fs.font = null;
                break;
        }

        return fs;
    }
    #endregion

    #region Load Localized String
    private void Load()
    {
        // A saved preference always overrides the system language.
        _language = PlayerPrefs.GetString("Language", GetSystemLanguage());
        localizedFontSettings = LoadLocalizedFontSettings(_language);
        LoadDictionary();
    }

    private void LoadDictionary()
    {
        // Resources.Load returns null for a missing asset, so reading .text then throws.
        string jsonString = Resources.Load<TextAsset>("Translations/Translations").text;

        JsonData jsonData = JsonMapper.ToObject(jsonString);

        Languages = new List<string>(jsonData[0].Keys);

        LanguageNames = new List<string>();
        foreach (string lang in Languages) {
            LanguageNames.Add(jsonData [0] [lang].ToString());
        }

        if(!Languages.Contains(Language))
        {
            Debug.LogError("Language not found.");
            // The setter reloads everything, recursing once, since Languages[1] is in the list;
            // this call then continues and rebuilds the dictionary again with the new code.
            Language = Languages[1];
        }

        _dictionary = new Dictionary<string, string>();

        // Row 0 is included; rows with an empty KEY are skipped, and a repeated KEY makes
        // Dictionary.Add throw ArgumentException.
        for(int i = 0; i < jsonData.Count; i++)
        {
            string key = jsonData[i]["KEY"].ToString();

            if(key != string.Empty)
            {
                string value = jsonData[i][Language].ToString();
                _dictionary.Add(key, value);
            }
        }
    }

    /// <summary>
    /// An unknown key comes back unchanged, so missing translations show the key text.
    /// </summary>
    public string GetString(string key)
    {
        string value;
        if(_dictionary.TryGetValue(key, out value))
        {
            return value;
        }
        else
        {
            return key;
        }
    }

    public bool HasString(string key)
    {
        return _dictionary.ContainsKey(key);
    }

    /// <summary>
    /// Short alias for GetString.
    /// </summary>
    public string _(string key)
    {
        return GetString(key);
    }

    public struct FontSettings
    {
        public Font font;
        public float fontSize;
        public float lineSpacing;
        public bool needsReset;
    }
    #endregion

    #region Private Fields
    private string _language;
    private Dictionary<string, string> _dictionary;

    #endregion
}
