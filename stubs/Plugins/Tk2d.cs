// Stand-in for the 2D Toolkit plug-in: sprites and their collections, text meshes, UI items,
// cameras and anchors, as far as the project's code calls them. Sizes are plain metrics in
// units, so bounds can be computed. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    /// <summary>The sprite's size in units.</summary>
    public Vector2 size = Vector2.one;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    /// <summary>Pixels per unit: a sliced sprite's dimensions are in pixels.</summary>
    public float pixelsPerUnit = 512f;

    public int GetSpriteIdByName(string name)
    {
        return Array.FindIndex(spriteDefinitions, d => d.name == name);
    }
}

public class tk2dSpriteCollectionSize
{
    public float orthoSize;
    public float targetHeight;

    public static tk2dSpriteCollectionSize Explicit(float orthoSize, float targetHeight)
    {
        return new tk2dSpriteCollectionSize { orthoSize = orthoSize, targetHeight = targetHeight };
    }
}

public static class tk2dSpriteGeomGen
{
    /// <summary>The offset in pixels from the image's lower left corner to the anchor.</summary>
    public static Vector2 GetAnchorOffset(tk2dBaseSprite.Anchor anchor, float width, float height)
    {
        int a = (int)anchor;
        return new Vector2(width * (a % 3) / 2f, height * (a / 3) / 2f);
    }
}

public static class tk2dSystem
{
    /// <summary>The asset platform the device picked: "1x" or "2x".</summary>
    public static string CurrentPlatform = "1x";
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour, IShownBounds
{
    public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

    [SerializeField] private tk2dSpriteCollectionData collection;
    [SerializeField] private int _spriteId;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private Anchor _anchor = Anchor.MiddleCenter;

    public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }

    public int spriteId { get { return _spriteId; } set { _spriteId = value; } }

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return collection != null && _spriteId >= 0 && _spriteId < collection.spriteDefinitions.Length ? collection.spriteDefinitions[_spriteId] : null; }
    }

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public virtual Anchor anchor { get { return _anchor; } set { _anchor = value; } }

    public bool SetSprite(string name)
    {
        int id = collection == null ? -1 : collection.GetSpriteIdByName(name);
        if (id < 0)
        {
            Debug.LogError("SetSprite - Sprite not found in collection: " + name);
            return false;
        }
        _spriteId = id;
        return true;
    }

    /// <summary>The size in units of what the sprite shows, before its scale.</summary>
    protected virtual Vector2 ShownSize { get { return CurrentSprite == null ? Vector2.zero : CurrentSprite.size; } }

    public Bounds GetBounds() { return LocalBounds; }

    public virtual Bounds LocalBounds
    {
        get
        {
            Vector2 size = ShownSize;
            Vector3 s = new Vector3(size.x * _scale.x, size.y * _scale.y, 0);
            return new Bounds(AnchorCentre(_anchor, s), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0));
        }
    }

    /// <summary>The centre of a box of this size whose anchor point sits on the origin.</summary>
    internal static Vector3 AnchorCentre(Anchor anchor, Vector3 size)
    {
        int a = (int)anchor;
        return new Vector3(size.x * (1 - a % 3) / 2f, size.y * (1 - a / 3) / 2f, 0);
    }

    /// <summary>
    /// Empty here, so no mesh is built; in 2D Toolkit these rebuild the sprite's mesh from its
    /// current settings.
    /// </summary>
    public void Build() { }
    public void ForceBuild() { }

    public static GameObject CreateFromTexture<T>(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor) where T : tk2dBaseSprite
    {
        GameObject go = new GameObject(texture.name);
        T sprite = go.AddComponent<T>();
        tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
        float unitsPerPixel = 2f * size.orthoSize / size.targetHeight;
        data.pixelsPerUnit = 1f / unitsPerPixel;
        data.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = texture.name, size = new Vector2(region.width, region.height) * unitsPerPixel } };
        sprite.collection = data;
        // The anchor offset is in pixels from the lower left corner; the nearest named anchor.
        int col = Mathf.Clamp(Mathf.RoundToInt(region.width == 0 ? 1 : anchor.x / region.width * 2f), 0, 2);
        int row = Mathf.Clamp(Mathf.RoundToInt(region.height == 0 ? 1 : anchor.y / region.height * 2f), 0, 2);
        sprite._anchor = (Anchor)(row * 3 + col);
        return go;
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] private Vector2 _dimensions = new Vector2(50, 50);

    /// <summary>The size in pixels of the collection.</summary>
    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

    protected override Vector2 ShownSize
    {
        get { return _dimensions / (Collection == null ? 512f : Collection.pixelsPerUnit); }
    }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] private Vector2 _clipBottomLeft = Vector2.zero;
    [SerializeField] private Vector2 _clipTopRight = Vector2.one;

    public Vector2 clipBottomLeft { get { return _clipBottomLeft; } set { _clipBottomLeft = value; } }
    public Vector2 clipTopRight { get { return _clipTopRight; } set { _clipTopRight = value; } }

    /// <summary>Only the part between the clip corners is shown.</summary>
    public override Bounds LocalBounds
    {
        get
        {
            Bounds full = base.LocalBounds;
            Vector3 min = full.min, size = full.size;
            Bounds b = new Bounds();
            b.SetMinMax(new Vector3(min.x + size.x * _clipBottomLeft.x, min.y + size.y * _clipBottomLeft.y, 0),
                new Vector3(min.x + size.x * _clipTopRight.x, min.y + size.y * _clipTopRight.y, 0));
            return b;
        }
    }
}

public class tk2dFontData : MonoBehaviour
{
    /// <summary>One character cell, width and line height, in units.</summary>
    public Vector2 texelSize = new Vector2(0.03f, 0.06f);
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour, IShownBounds
{
    [SerializeField] private string _text = "";
    [SerializeField] private tk2dFontData _font;
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private int _maxChars = 16;
    [SerializeField] private float _wordWrapWidth;
    [SerializeField] private TextAnchor _anchor = TextAnchor.MiddleCenter;

    public string text { get { return _text; } set { _text = value ?? ""; } }
    public tk2dFontData font { get { return _font; } set { _font = value; } }
    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public int maxChars { get { return _maxChars; } set { _maxChars = value; } }
    public float wordWrapWidth { get { return _wordWrapWidth; } set { _wordWrapWidth = value; } }
    public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }

    /// <summary>
    /// Empty here; in 2D Toolkit Commit rebuilds the text mesh from pending changes.
    /// </summary>
    public void Commit() { }
    public void ForceBuild() { }

    /// <summary>What is shown: the text cut at maxChars.</summary>
    public string ShownText { get { return _text.Length > _maxChars ? _text.Substring(0, _maxChars) : _text; } }

    Vector2 Cell { get { return _font == null ? new Vector2(0.03f, 0.06f) : _font.texelSize; } }

    /// <summary>Lines of the text, wrapped at wordWrapWidth (in font texels, a character being one texel wide) where set.</summary>
    public List<string> WrapLines(string s)
    {
        List<string> lines = new List<string>();
        // Counts characters, the joining spaces included, against the width; 2D Toolkit measures
        // the font's glyph advances instead.
        int perLine = _wordWrapWidth > 0 ? Math.Max(1, (int)_wordWrapWidth) : int.MaxValue;
        foreach (string para in s.Split('\n'))
        {
            string line = "";
            foreach (string word in para.Split(' '))
            {
                string next = line.Length == 0 ? word : line + " " + word;
                if (next.Length > perLine && line.Length > 0)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                {
                    line = next;
                }
            }
            lines.Add(line);
        }
        return lines;
    }

    public Bounds GetEstimatedMeshBoundsForString(string s)
    {
        List<string> lines = WrapLines(s ?? "");
        Vector3 size = new Vector3(lines.Max(l => l.Length) * Cell.x * _scale.x, lines.Count * Cell.y * _scale.y, 0);
        int a = (int)_anchor;
        Vector3 centre = new Vector3(size.x * (1 - a % 3) / 2f, size.y * (a / 3 - 1) / 2f, 0);
        return new Bounds(centre, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0));
    }

    public Bounds LocalBounds { get { return ShownText.Length == 0 ? new Bounds() : GetEstimatedMeshBoundsForString(ShownText); } }
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    public event Action OnUp;
    public event Action OnClick;
    public event Action<tk2dUIItem> OnReleaseUIItem;

    /// <summary>A press and release on the item; nothing while it is disabled or inactive.</summary>
    public void SimulateClick()
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        if (OnUp != null) OnUp();
        if (OnClick != null) OnClick();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
        {
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.DontRequireReceiver);
        }
        if (OnReleaseUIItem != null) OnReleaseUIItem(this);
    }
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    [SerializeField] private float _zoomFactor = 1f;

    public float ZoomFactor { get { return _zoomFactor; } set { _zoomFactor = value; } }
    public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
}

public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField] private tk2dBaseSprite.Anchor _anchorPoint = tk2dBaseSprite.Anchor.UpperLeft;
    [SerializeField] private Camera _anchorCamera;

    public tk2dBaseSprite.Anchor AnchorPoint { get { return _anchorPoint; } set { _anchorPoint = value; } }
    public Camera AnchorCamera { get { return _anchorCamera; } set { _anchorCamera = value; } }

    void Awake() { Place(); }
    void Update() { Place(); }

    /// <summary>Keeps the object on its corner or edge of the camera's view, at its own z.</summary>
    void Place()
    {
        Camera cam = _anchorCamera != null ? _anchorCamera : GetComponentInParent<Camera>();
        if (cam == null) return;
        int a = (int)_anchorPoint;
        float h = cam.orthographicSize, w = h * cam.aspect;
        Vector3 corner = cam.transform.position + cam.transform.rotation * new Vector3(w * (a % 3 - 1), h * (a / 3 - 1), 0);
        transform.position = new Vector3(corner.x, corner.y, transform.position.z);
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    [SerializeField] private float _contentLength;
    [SerializeField] private float _visibleAreaLength = 1f;
    [SerializeField] private float _value;

    public float ContentLength { get { return _contentLength; } set { _contentLength = value; } }
    public float VisibleAreaLength { get { return _visibleAreaLength; } set { _visibleAreaLength = value; } }
    public float Value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
}

/// <summary>Sprite animation is not drawn here: Play only records that it plays.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    public bool Playing { get; private set; }
    public void Play() { Playing = true; }
}
