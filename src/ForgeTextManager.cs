using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// The texts of the current language, by id, read once from its table under Resources, and the
/// Resources folder that holds the language's font and materials.
/// </summary>
public static class ForgeTextManager
{
    private static ForgeLanguage language = ForgeLanguage.ENGLISH;
    private static Dictionary<int, string> texts = null;

    public static string GetFontLocalizedLocation()
    {
        return "Common/Localization/" + language + "/";
    }

    /// <summary>
    /// The text of the id, or null when the table has none.
    /// </summary>
    public static string GetText(int textId)
    {
        if (texts == null)
        {
            texts = new Dictionary<int, string>();
            TextAsset xmlFile = (TextAsset) Resources.Load(GetFontLocalizedLocation() + "texts", typeof( TextAsset ));
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlFile.text);
            foreach (XmlNode textNode in xmlDoc.DocumentElement.SelectNodes("//text"))
            {
                texts[Convert.ToInt32(textNode.Attributes["id"].InnerText)] = textNode.InnerText;
            }
        }

        string text;
        return texts.TryGetValue(textId, out text) ? text : null;
    }
}
