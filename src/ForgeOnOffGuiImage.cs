/*
 * A GUI element that shows either its off or its on texture on its ForgeSprite and remembers which
 * one was last requested.
 */
using UnityEngine;

public class ForgeOnOffGuiImage : ForgeGuiElement
{
    [HideInInspector]
    public int _offAtlasIndex;

    [HideInInspector]
    public int _offTextureIndex;
    public string offTexture;
    [HideInInspector]
    public int _onAtlasIndex;

    [HideInInspector]
    public int _onTextureIndex;
    public string onTexture;
        
    protected bool _isSwitchedOn = false;

    // Use this for initialization
    public override void Start()
    {
        // The base adapts position and size first; after that the element always starts switched
        // off and showing the off texture.
        base.Start();
        _isSwitchedOn = false;
        ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
        if (sprite)
        {
            sprite.textureName = offTexture;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The flag changes even when the object has no ForgeSprite, so IsSwitchedOn reports the last
    /// request rather than what is shown.
    /// </summary>
    public void SwitchOn()
    {
        _isSwitchedOn = true;
        ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
        if (sprite)
        {
            sprite.textureName = onTexture;
            sprite.ForcedUpdate();
        }
    }
    
    public void SwitchOff()
    {
        _isSwitchedOn = false;
        ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
        if (sprite)
        {
            sprite.textureName = offTexture;
            sprite.ForcedUpdate();
        }
    }

    public bool IsSwitchedOn()
    {
        return _isSwitchedOn;
    }
}
