using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Texts by key in the current language, from Resources/Localization.xml.
/// </summary>
public static class Localization
{
    public static System.Action OnLanguageChanged;
    static XDocument texts;
    static string language = "en";

    public static string Language
    {
        get { return language; }
        set
        {
            if (language == value)
            {
                return;
            }

            language = value;
            OnLanguageChanged?.Invoke();
        }
    }

    /// <summary>
    /// A key with no text in the current language gives the key itself.
    /// </summary>
    public static string GetText(string _key)
    {
        if (texts == null)
        {
            TextAsset _file = Resources.Load("Localization") as TextAsset;
            if (_file)
            {
                texts = XDocument.Parse(_file.text);
            }
        }

        XElement _entry = texts?.Root.Elements("Text").FirstOrDefault(x => (string)x.Attribute("key") == _key);
        return (string)_entry?.Attribute(language) ?? _key;
    }
}
