using UnityEngine;

/// <summary>
/// One textured quad from a ForgeTextureManager atlas. A changed value marks the sprite dirty, and
/// the quad is rebuilt on the next Update, or at once by ForcedUpdate.
/// </summary>
public class ForgeSprite : MonoBehaviour
{
    public enum AnchorType
    {
        Centre
    }

    /// <summary>
    /// Pixels per world unit: the 960x640 GUI reference at camera size 5.
    /// </summary>
    private const float PIXELS_PER_UNIT = 64.0f;

    public string _textureName;
    public ForgeMaterialType _materialType;
    public Color _color = Color.white;
    public Vector2 _spriteScale = new Vector2(1, 1);
    public Vector2 _pivot;
    public float _ccwRotation;
    public bool _horizontalFlip;
    public AnchorType _anchorType = AnchorType.Centre;

    private string requestedName;
    private ForgeMaterialType requestedType;
    private string acquiredName;
    private ForgeTextureInfo textureInfo;
    private Material material;
    private bool isDirty = true;

    public string textureName { get { return _textureName; } set { _textureName = value; isDirty = true; } }
    public ForgeMaterialType materialType { get { return _materialType; } set { _materialType = value; isDirty = true; } }
    public Color color { get { return _color; } set { _color = value; isDirty = true; } }
    public Vector2 spriteScale { get { return _spriteScale; } set { _spriteScale = value; isDirty = true; } }
    public Vector2 pivot { get { return _pivot; } set { _pivot = value; isDirty = true; } }
    public float ccwRotation { get { return _ccwRotation; } set { _ccwRotation = value; isDirty = true; } }
    public bool horizontalFlip { get { return _horizontalFlip; } set { _horizontalFlip = value; isDirty = true; } }
    public AnchorType anchorType { get { return _anchorType; } set { _anchorType = value; isDirty = true; } }

    /// <summary>
    /// The texture's size in world units, before spriteScale; zero without a texture.
    /// </summary>
    public Vector2 size
    {
        get
        {
            AcquireTexture();
            return textureInfo == null ? Vector2.zero : textureInfo.size / PIXELS_PER_UNIT;
        }
    }

    void Awake()
    {
        if (GetComponent<MeshFilter>() == null)
            gameObject.AddComponent<MeshFilter>();
        if (GetComponent<Renderer>() == null)
            gameObject.AddComponent<MeshRenderer>();
    }

    void Update()
    {
        if (isDirty)
        {
            ForcedUpdate();
        }
    }

    void OnDestroy()
    {
        ReleaseTexture();
    }

    public void SetDirty(bool dirty)
    {
        isDirty = dirty;
    }

    public void ForcedUpdate()
    {
        isDirty = false;
        Vector2 quadSize = size;

        // Centre anchor: the quad's middle sits on the pivot.
        Vector2 half = new Vector2(quadSize.x * _spriteScale.x * 0.5f, quadSize.y * _spriteScale.y * 0.5f);
        Vector2[] corners = { new Vector2(-half.x, half.y), new Vector2(half.x, half.y), new Vector2(-half.x, -half.y), new Vector2(half.x, -half.y) };
        float cos = Mathf.Cos(_ccwRotation * Mathf.Deg2Rad);
        float sin = Mathf.Sin(_ccwRotation * Mathf.Deg2Rad);
        Vector3[] vertices = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            vertices[i] = new Vector3(_pivot.x + corners[i].x * cos - corners[i].y * sin, _pivot.y + corners[i].x * sin + corners[i].y * cos, 0);
        }

        // uvMin is the top-left of the sprite in the atlas and uvMax the bottom-right, with V
        // already flipped, so the top edge takes uvMax.y.
        Vector2 uvMin = textureInfo == null ? Vector2.zero : textureInfo.uvMin;
        Vector2 uvMax = textureInfo == null ? Vector2.zero : textureInfo.uvMax;
        float left = _horizontalFlip ? uvMax.x : uvMin.x;
        float right = _horizontalFlip ? uvMin.x : uvMax.x;

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.vertices = vertices;
        mesh.uv = new Vector2[] { new Vector2(left, uvMax.y), new Vector2(right, uvMax.y), new Vector2(left, uvMin.y), new Vector2(right, uvMin.y) };
        mesh.colors = new Color[] { _color, _color, _color, _color };
        mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        renderer.sharedMaterial = material;
    }

    /// <summary>
    /// Acquires a newly named texture and releases the previous one, so an atlas that no sprite
    /// uses is freed.
    /// </summary>
    private void AcquireTexture()
    {
        if (_textureName == requestedName && _materialType == requestedType)
        {
            return;
        }
        ReleaseTexture();
        requestedName = _textureName;
        requestedType = _materialType;
        if (string.IsNullOrEmpty(_textureName))
        {
            return;
        }
        if (ForgeTextureManager.AcquireTexture(_textureName, _materialType, out textureInfo, out material))
        {
            acquiredName = _textureName;
        }
        else
        {
            Utils.LogError("Texture \"{0}\" not found for sprite \"{1}\"", _textureName, gameObject.name);
        }
    }

    private void ReleaseTexture()
    {
        if (acquiredName != null)
        {
            ForgeTextureManager.ReleaseTexture(acquiredName);
        }
        acquiredName = null;
        textureInfo = null;
        material = null;
    }
}
