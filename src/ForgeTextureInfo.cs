using UnityEngine;

/// <summary>
/// A sprite's size in pixels and its UV rectangle in its atlas, as ForgeTextureManager reads them.
/// </summary>
public class ForgeTextureInfo
{
    public Vector2 size;
    public Vector2 uvMin;
    public Vector2 uvMax;

    public void Set(Vector2 size, Vector2 uvMin, Vector2 uvMax)
    {
        this.size = size;
        this.uvMin = uvMin;
        this.uvMax = uvMax;
    }
}
