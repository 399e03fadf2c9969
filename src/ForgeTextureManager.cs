/*
 * Singleton registry of sprites packed into texture atlases. ReloadData reads an index of atlas
 * descriptors and records each sprite's pixel size, UV rectangle and atlas; atlas textures and
 * their two materials load only when a sprite is acquired. AcquireTexture and ReleaseTexture keep
 * a reference count per atlas, and when it falls to zero the atlas's materials are destroyed and
 * its texture reference dropped, so each successful acquire needs a matching release. The reserved
 * name kNoName yields a placeholder that is never counted.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class ForgeTextureManager
{
    /// <summary>
    /// Links a sprite's info to the atlas that holds it; many entries share one atlas.
    /// </summary>
    protected class TextureInfoEntry
    {
        public ForgeTextureInfo textureInfo;
        public AtlasEntry atlas;

        public TextureInfoEntry()
        {
            textureInfo = new ForgeTextureInfo();
        }
    }

    /// <summary>
    /// One atlas: its name, descriptor path and pixel size, plus a lazily loaded texture and
    /// materials and the number of outstanding acquisitions.
    /// </summary>
    protected class AtlasEntry
    {
        public string name;
        public string path;
        public Vector2 size;
        public Texture texture;
        public Material multiplyMaterial;
        public Material blendMaterial;
        public int refCount;

        public AtlasEntry()
        {
            texture = null;
            multiplyMaterial = null;
            blendMaterial = null;
            refCount = 0;
        }
    }

    protected static ForgeTextureManager _instance = null;

    protected Dictionary<string, TextureInfoEntry> textureInfoMap;
    protected Dictionary<string, AtlasEntry> atlasMap;

    protected ForgeTextureInfo noTextureInfo = null;
    protected Material noMaterial = null;
    /// <summary>
    /// Reserved texture name for the placeholder; acquiring or releasing it touches no atlas.
    /// </summary>
    protected static string kNoName = "-- none --";

    public ForgeTextureManager()
    {
        textureInfoMap = new Dictionary<string, TextureInfoEntry>();
        atlasMap = new Dictionary<string, AtlasEntry>();
    }

    /// <summary>
    /// Creates the instance lazily and loads all atlas data on first use.
    /// </summary>
    public static ForgeTextureManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ForgeTextureManager();
            _instance.ReloadData();
        }

        return _instance;
    }

    public void ReloadData()
    {
        // Starts from empty maps, so the whole registry is rebuilt from the index file.
        textureInfoMap = new Dictionary<string, TextureInfoEntry>();
        atlasMap = new Dictionary<string, AtlasEntry>();

        noTextureInfo = new ForgeTextureInfo();
        // The placeholder is 128x128 pixels, covers the full 0..1 UV range, and uses an untextured
        // alpha-blended material.
        noTextureInfo.Set(new Vector2(128, 128), new Vector2(0, 0), new Vector2(1, 1));
        Shader shader = Shader.Find("Mobile/Particles/Alpha Blended");
        noMaterial = new Material(shader);

        String path = "Common/Textures/textureManager";
        TextAsset xmlFile = (TextAsset) Resources.Load(path, typeof( TextAsset ));
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver set, the parser fetches no external DTDs or entities.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlFile.text);
        
        XmlNodeList atlasList = xmlDoc.DocumentElement.SelectNodes("//atlas");
        for (int atlasIter = 0; atlasIter < atlasList.Count; atlasIter++)
        {
            XmlNode atlasNode = atlasList[atlasIter];
            string descriptorPath = atlasNode.Attributes["path"].InnerText;
            // Each atlas node names a descriptor resource; the mere presence of a "generic"
            // attribute selects the alternative descriptor format.
            LoadAtlas(descriptorPath, atlasNode.Attributes["generic"] != null);
        }


    }

    protected void RebuildAtlasNameList()
    {

    }

    /// <summary>
    /// Parses one atlas descriptor and registers the atlas and its sprites. Both formats carry the
    /// same data under different element and attribute names, which are chosen up front.
    /// </summary>
    protected void LoadAtlas(string descriptorPath, bool isGeneric) 
    {
        TextAsset xmlFile = (TextAsset) Resources.Load(descriptorPath, typeof( TextAsset ));
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlFile.text);

        string atlasXPath = isGeneric ? "/TextureAtlas" : "/atlas";
        string sizeXAtlasAttr  = isGeneric ? "width" : "sizeX";
        string sizeYAtlasAttr  = isGeneric ? "height" : "sizeY";
        
        string spriteXPath = isGeneric ? "//sprite" : "//texture";
        string nameSpriteAttr = isGeneric ? "n" : "name";
        string sizeXSpriteAttr = isGeneric ? "w" : "sizeX";
        string sizeYSpriteAttr = isGeneric ? "h" : "sizeY";
        string posXSpriteAttr = isGeneric ? "x" : "posX";
        string posYSpriteAttr = isGeneric ? "y" : "posY";

        XmlNode atlasNode = xmlDoc.DocumentElement.SelectSingleNode(atlasXPath);

        // The atlas name is its image name cut before the first ".png", so "ui/buttons.png"
        // becomes "ui/buttons".
        string atlasName = (isGeneric ? atlasNode.Attributes["imagePath"].InnerText : atlasNode.Attributes["name"].InnerText).Split(new string[] {".png"}, StringSplitOptions.None)[0];
        AtlasEntry atlasEntry;
        if (atlasMap.ContainsKey(atlasName))
        {
            // The error is logged and this atlas is skipped; the others still load.
            Utils.LogError("There is already a loaded atlas with the same name!\nName is {0}", atlasName);
            return;
        }
        atlasEntry = new AtlasEntry();
        atlasMap.Add(atlasName, atlasEntry);
        
        Vector2 atlasSize = new Vector2();
        atlasSize.x = Convert.ToSingle(atlasNode.Attributes[sizeXAtlasAttr].InnerText);
        atlasSize.y = Convert.ToSingle(atlasNode.Attributes[sizeYAtlasAttr].InnerText);

        atlasEntry.name = atlasName;
        atlasEntry.path = descriptorPath;
        atlasEntry.size = atlasSize;
        atlasEntry.texture = null;
        atlasEntry.multiplyMaterial = null;
        atlasEntry.blendMaterial = null;
        atlasEntry.refCount = 0;

        XmlNodeList textureList = xmlDoc.DocumentElement.SelectNodes(spriteXPath);
        for (int texIter = 0; texIter < textureList.Count; texIter++)
        {
            XmlNode textureNode = textureList[texIter];

            string rawTextureName = textureNode.Attributes[nameSpriteAttr].InnerText.Split(new string[] {".png"}, StringSplitOptions.None)[0];
    	    // Only the last path segment is kept, so "icons/play.png" registers as "play"; names
    	    // must therefore be unique across all atlases.
    	    string textureName = rawTextureName.Split('/')[rawTextureName.Split('/').Length-1];

            Vector2 textureSize = new Vector2();
            textureSize.x = Convert.ToSingle(textureNode.Attributes[sizeXSpriteAttr].InnerText);
            textureSize.y = Convert.ToSingle(textureNode.Attributes[sizeYSpriteAttr].InnerText);

            Vector2 texturePos = new Vector2();
            texturePos.x = Convert.ToSingle(textureNode.Attributes[posXSpriteAttr].InnerText);
            texturePos.y = Convert.ToSingle(textureNode.Attributes[posYSpriteAttr].InnerText);

            // Convert from pixels to coordinates in range[0, 1]
            Vector2 texelSize = new Vector2(1.0f / atlasSize.x, 1.0f / atlasSize.y);
            // Coordinates point at texel centres: uvMin is half a texel in, and uvMax lies size
            // minus one texels further. Example: in a 256x256 atlas, a 64x64 sprite at (0,0) spans
            // about 0.00195 to 0.24805 on each axis.
            Vector2 uvMin = new Vector2((texturePos.x + 0.5f) * texelSize.x, (texturePos.y + 0.5f) * texelSize.y);
            Vector2 uvMax = new Vector2(uvMin.x + (textureSize.x - 1) * texelSize.x, uvMin.y + (textureSize.y - 1) * texelSize.y);

            // The uvMin should be on the upper left corner, while uvMax should be on the lower-right.
            // Also, the V coordinates should start from the top of the image and go down. This is
            // the following transformation about the horizontal axis that crosses the center of the image:
            //
            //      curr V: o       new V: 0
            //              .                 .
            //              .                 .
            //              .                 .
            //      curr V: 0       new V: o
            //

            float tempV = uvMin.y;
            // After the flip, the example's V range becomes about 0.75195 to 0.99805.
            uvMin.y = 1.0f - uvMax.y;
            uvMax.y = 1.0f - tempV;

            if (textureInfoMap.ContainsKey(textureName))
            {
                TextureInfoEntry other = textureInfoMap[textureName];
                // Logged, and the later sprite is never registered.
                Utils.LogError("I found two textures with the same name! This is baaaaaaad!\nName is {0}\nOne is in atlas '{1}' and the other is in atlas '{2}'", textureName, atlasName, other.atlas.name);
                continue;
            }

            TextureInfoEntry newEntry;
            newEntry = new TextureInfoEntry();
            textureInfoMap.Add(textureName, newEntry);
            newEntry.atlas = atlasEntry;
            newEntry.textureInfo.Set(textureSize, uvMin, uvMax);
        }
    }

    /// <summary>
    /// Returns false with null outputs for an unregistered name and touches no count. Otherwise it
    /// outputs the sprite's info and its atlas material, loads the atlas first if needed, and adds
    /// one reference.
    /// </summary>
    public static bool AcquireTexture(string textureName, ForgeMaterialType materialType, out ForgeTextureInfo outInfo, out Material outMaterial)
    {
        ForgeTextureManager instance = GetInstance();

        if (textureName == kNoName) 
        {
            // The placeholder is rebuilt if either part is missing.
            if (instance.noTextureInfo == null || instance.noMaterial == null) 
            {
                instance.noTextureInfo = new ForgeTextureInfo();
                instance.noTextureInfo.Set(new Vector2(128, 128), new Vector2(0, 0), new Vector2(1, 1));
                Shader shader = Shader.Find("Mobile/Particles/Alpha Blended");
                instance.noMaterial = new Material(shader);
            }

            outInfo = instance.noTextureInfo;
            outMaterial = instance.noMaterial;
            return true;
        }

        if (!instance.textureInfoMap.ContainsKey(textureName))
        {
            outInfo = null;
            outMaterial = null;
            return false;
        }

        // get texture atlas for the given texture
        TextureInfoEntry texInfoEntry = instance.textureInfoMap[textureName];
        outInfo = texInfoEntry.textureInfo;
        AtlasEntry atlas = texInfoEntry.atlas;

        // check if this atlas is currently loaded, if not, load it and create the needed materials.
        if (atlas.texture == null)
        {
            // This is only logged: the count should be zero whenever the texture is unloaded, and
            // loading continues.
            if (atlas.refCount != 0)
            {
                Utils.LogError("Texture is null, but ref count is not 0");
            }

            // The texture loads from the same resource path as the descriptor, requested as a
            // Texture, and both materials share it.
            atlas.texture = (Texture) Resources.Load(atlas.path, typeof( Texture ));

            Shader mShader = Shader.Find("Mobile/Particles/Alpha Blended");
            atlas.multiplyMaterial = new Material(mShader);
            atlas.multiplyMaterial.mainTexture = atlas.texture;
            Shader bShader = Shader.Find("Forge/SpriteColorBlend");
            atlas.blendMaterial = new Material(bShader);
            atlas.blendMaterial.mainTexture = atlas.texture;
        }

        // output the material (multiply or blend) of the found atlas
        switch (materialType)
        {
        // Any material type other than colour blend gets the multiply material.
        case ForgeMaterialType.SPRITE_COLOR_BLEND:
            outMaterial = atlas.blendMaterial;
            break;
        case ForgeMaterialType.SPRITE_MULTIPLY:
        default:
            outMaterial = atlas.multiplyMaterial;
            break;
        }
        atlas.refCount++;
        return true;
    }

    /// <summary>
    /// Drops one reference to the sprite's atlas. Null and the placeholder name are ignored; any
    /// other name must be registered, because the dictionary indexer throws otherwise.
    /// </summary>
    public static void ReleaseTexture(string textureName)
    {
        ForgeTextureManager instance = GetInstance();

        if (textureName == null || textureName == kNoName)
        {
            return;
        }
        // get texture atlas for the given texture
        TextureInfoEntry texInfoEntry = instance.textureInfoMap[textureName];
        AtlasEntry atlas = texInfoEntry.atlas;

        atlas.refCount--;

        // if there're no textures being referenced on the current atlas, free the resources
        if (atlas.refCount <= 0)
        {
            // The count is clamped at zero so extra releases cannot push it negative; the atlas
            // reloads on the next acquire.
            atlas.refCount = 0;
            GameObject.Destroy(atlas.multiplyMaterial);
            GameObject.Destroy(atlas.blendMaterial);
            atlas.texture = null;
            atlas.multiplyMaterial = null;
            atlas.blendMaterial = null;
        }
    }
}
