using UnityEngine;
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// Registry of sprite animations by name. A library is an XML TextAsset under Resources: loading
/// registers its animations, unloading drops them.
/// </summary>
public static class ForgeAnimationManager
{
    private static Dictionary<string, ForgeAnimationInfo> animations = new Dictionary<string, ForgeAnimationInfo>();
    private static Dictionary<string, List<string>> libraries = new Dictionary<string, List<string>>();

    public static void LoadLibrary(string path)
    {
        TextAsset xmlFile = (TextAsset) Resources.Load(path, typeof( TextAsset ));
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlFile.text);

        List<string> names = new List<string>();
        foreach (XmlNode animationNode in xmlDoc.DocumentElement.SelectNodes("//animation"))
        {
            ForgeAnimationInfo info = new ForgeAnimationInfo();
            info.duration = ReadFloat(animationNode, "duration", 0);

            XmlNodeList frameList = animationNode.SelectNodes("frame");
            info.frames = new ForgeAnimationFrame[frameList.Count];
            for (int frameIter = 0; frameIter < frameList.Count; frameIter++)
            {
                XmlNode frameNode = frameList[frameIter];
                ForgeAnimationFrame frame = new ForgeAnimationFrame();
                frame.texture = frameNode.Attributes["texture"].InnerText;
                frame.endTime = ReadFloat(frameNode, "endTime", 0);
                frame.pivot = new Vector2(ReadFloat(frameNode, "pivotX", frame.pivot.x), ReadFloat(frameNode, "pivotY", frame.pivot.y));
                frame.scale = new Vector2(ReadFloat(frameNode, "scaleX", frame.scale.x), ReadFloat(frameNode, "scaleY", frame.scale.y));
                frame.ccwRotation = ReadFloat(frameNode, "ccwRotation", 0);
                if (frameNode.Attributes["color"] != null)
                {
                    string[] rgba = frameNode.Attributes["color"].InnerText.Split(',');
                    frame.color = new Color(Parse(rgba[0]), Parse(rgba[1]), Parse(rgba[2]), Parse(rgba[3]));
                }
                if (frameNode.Attributes["materialType"] != null)
                {
                    frame.materialType = (ForgeMaterialType) Enum.Parse(typeof(ForgeMaterialType), frameNode.Attributes["materialType"].InnerText);
                }
                info.frames[frameIter] = frame;
            }

            string name = animationNode.Attributes["name"].InnerText;
            animations[name] = info;
            names.Add(name);
        }
        libraries[path] = names;
    }

    public static void UnloadLibrary(string path)
    {
        List<string> names;
        if (libraries.TryGetValue(path, out names))
        {
            foreach (string name in names)
            {
                animations.Remove(name);
            }
            libraries.Remove(path);
        }
    }

    /// <summary>
    /// The animation of that name in a loaded library, or null.
    /// </summary>
    public static ForgeAnimationInfo GetAnimation(string name)
    {
        ForgeAnimationInfo info;
        return animations.TryGetValue(name, out info) ? info : null;
    }

    private static float ReadFloat(XmlNode node, string attribute, float defaultValue)
    {
        return node.Attributes[attribute] == null ? defaultValue : Parse(node.Attributes[attribute].InnerText);
    }

    private static float Parse(string text)
    {
        return Convert.ToSingle(text, CultureInfo.InvariantCulture);
    }
}
