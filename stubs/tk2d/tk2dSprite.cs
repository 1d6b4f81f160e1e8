// Stand-in for 2D Toolkit's sprites (2D Toolkit is not on this machine): a sprite is a name (no pixels) with colour,
// flip, sorting order on its renderer and a local size for its bounds.
using System.Collections.Generic;
using UnityEngine;

// What CurrentSprite describes; only the name is known.
public class tk2dSpriteDefinition
{
    public string name;
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    // Sprite ids are shared by every sprite: one id per sprite name, handed out on first use.
    static readonly List<string> _names = new List<string>();
    static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

    // Filled by the prefab: the sprite shown, its colour, and its size in local units (centred on the object).
    public string spriteName;
    public Color color = new Color(1f, 1f, 1f, 1f);
    public Vector2 boundsSize = new Vector2(1f, 1f);

    bool _flipX;

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return new tk2dSpriteDefinition { name = spriteName }; }
    }

    public bool FlipX
    {
        get { return _flipX; }
        set { _flipX = value; }
    }

    public int SortingOrder
    {
        get { return Renderer().sortingOrder; }
        set { Renderer().sortingOrder = value; }
    }

    public int GetSpriteIdByName(string name)
    {
        return IdOf(name);
    }

    public void SetSprite(string name)
    {
        spriteName = name;
    }

    public void SetSprite(int newSpriteId)
    {
        if (newSpriteId < 0 || newSpriteId >= _names.Count)
        {
            Debug.LogError("tk2dSprite " + name + ": no sprite with id " + newSpriteId);
            return;
        }
        spriteName = _names[newSpriteId];
    }

    // Local-space bounds, as 2D Toolkit gives them.
    public Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(boundsSize.x), Mathf.Abs(boundsSize.y), 0f));
    }

    static int IdOf(string name)
    {
        int id;
        if (!_ids.TryGetValue(name, out id))
        {
            id = _names.Count;
            _names.Add(name);
            _ids[name] = id;
        }
        return id;
    }

    Renderer Renderer()
    {
        Renderer r = GetComponent<Renderer>();
        return r != null ? r : gameObject.AddComponent<MeshRenderer>();
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

// A sprite repeated to fill `dimensions` (in pixels, 100 to a unit).
public class tk2dTiledSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(100f, 100f);
}
