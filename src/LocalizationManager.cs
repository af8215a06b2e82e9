/*
 * Loads localized strings from an XML resource into one dictionary per language and returns them
 * by id for a single selected language. A shared instance is created on first access through i.
 * init must run before GetText, because init creates the outer dictionary that initStrings fills,
 * and it picks the current language from a language name. GetText reads from the current
 * language's table. GetApplicationSystemLanguage separately asks Android's default locale for its
 * English display name and parses that into a SystemLanguage.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System;

public class LocalizationManager
{
    public static LocalizationManager instance;
    public static LocalizationManager i
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizationManager();
            }
            return instance;
        }
    }

    Dictionary<string, Dictionary<string, string>> localizedContent;
    /// <summary>
    /// Each code here is read by reflection as a same-named field of XMLLocalizedStringNode, so
    /// each must match a field name there.
    /// </summary>
    string[] languages = { "en", "de", "fr", "es", "pt", "it", "ru" };
    /// <summary>
    /// Maps names such as "English" to codes from languages; the constructor sends Slovak to the
    /// "en" table.
    /// </summary>
    Dictionary<string, string> unityLanguages = new Dictionary<string, string>();
    string _currentLanguage = "en";

    public LocalizationManager()
    {
        unityLanguages.Add("English", "en");            
        unityLanguages.Add("German", "de");
        unityLanguages.Add("French", "fr");
        unityLanguages.Add("Spanish", "es");
        unityLanguages.Add("Portuguese", "pt");
        unityLanguages.Add("Italian", "it");
        unityLanguages.Add("Russian", "ru");
        unityLanguages.Add("Slovak", "en");
    }

    public void initStrings()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(XMLLocalizedStringContainer));

        // The text asset is loaded by its Resources path and its bytes are parsed through a
        // read-only memory stream.
        Stream fs = new MemoryStream((Resources.Load("localized_texts/LStrings") as TextAsset).bytes, false);
        XMLLocalizedStringContainer result = serializer.Deserialize(fs) as XMLLocalizedStringContainer;
        fs.Close();            


        for (int i = 0; i < languages.Length; i++)
        {
            Dictionary<string, string> languageDataDict = new Dictionary<string, string>();
            string language = languages[i];
            for (int j = 0; j < result.xmlLocalizedStringNodes.Count; j++)
            {
                // For language "de" this reads the node's de field; a translation missing from the
                // XML is stored as null.
                string value = (string)result.xmlLocalizedStringNodes[j].GetType().GetField(language).GetValue(result.xmlLocalizedStringNodes[j]);
                // Add throws on a duplicate id, and the outer Add throws if initStrings runs twice
                // on the same dictionary.
                languageDataDict.Add(result.xmlLocalizedStringNodes[j].id, value);
            }

            localizedContent.Add(language, languageDataDict);
        }
    }

    public static SystemLanguage GetApplicationSystemLanguage()
    {
        string systemLanguageString = SystemLanguage.English + "";

        try
        {
            var javaLocaleClass = new AndroidJavaClass("java/util/Locale");
            var javaLocaleInstance = javaLocaleClass.CallStatic<AndroidJavaObject>("getDefault");
            var locale_US = javaLocaleClass.GetStatic<AndroidJavaObject>("US");
            // Passing Locale.US yields the English name, for example "German" rather than
            // "Deutsch", so it can match a SystemLanguage member.
            systemLanguageString = javaLocaleInstance.Call<string>("getDisplayLanguage", locale_US);
        }
        catch (System.Exception)
        {
            //if can NOT, we just give default value from Application
            return Application.systemLanguage;
        }

        SystemLanguage systemLanguage;
        try
        {
            // A display name that matches no enum member becomes Unknown.
            systemLanguage = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), systemLanguageString);
        }
        catch
        {
            systemLanguage = SystemLanguage.Unknown;
        }

        return systemLanguage;
    }

    public string GetText(string ID)
    {
        try
        {
            // Only a missing language or id is caught; both return an empty string.
            return localizedContent[_currentLanguage][ID];
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            return "";
        }
    }

    public void init(string currentLanguage)
    {
        localizedContent = new Dictionary<string, Dictionary<string, string>>();

        initStrings();

        string res = "";
        // An unrecognised name such as "Japanese" falls back to "en".
        if (unityLanguages.TryGetValue(currentLanguage, out res))
        {
            _currentLanguage = res;
        }
        else
        {
            _currentLanguage = "en";
        }
    }
}

/// <summary>
/// Root type for XmlSerializer: a stringresources element holding a strings list of string
/// elements.
/// </summary>
[XmlRoot("stringresources")]
public class XMLLocalizedStringContainer
{
	[XmlArray("strings")]
	[XmlArrayItem("string")]
	public List<XMLLocalizedStringNode> xmlLocalizedStringNodes = new List<XMLLocalizedStringNode>();
}

/// <summary>
/// One entry: the id comes from an attribute and each translation from a child element named after
/// its field; sk, chn and chns are not listed in languages, so they are never loaded.
/// </summary>
public class XMLLocalizedStringNode
{
	[XmlAttribute("id")]
	public string id;
	public string en;
	public string sk;
	public string es;
	public string pt;
	public string it;
	public string de;
    public string fr;
    public string ru;
    public string chn;
    public string chns;
}
