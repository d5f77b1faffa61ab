// Stand-in for 2D Toolkit's sprites and text (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dTextMesh,
// tk2dFontData): they hold what the game sets (sprite, colour, scale, text, font) and draw nothing.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    // The sprite collection's stand-in: an id for each sprite name asked for.
    static readonly List<string> spriteNames = new List<string>();

    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;
    public string spriteName { get; set; }

    public int spriteId
    {
        get { return spriteNames.IndexOf(spriteName); }
        set { spriteName = spriteNames[value]; }
    }

    public int GetSpriteIdByName(string name)
    {
        if (!spriteNames.Contains(name))
        {
            spriteNames.Add(name);
        }
        return spriteNames.IndexOf(name);
    }

    // Local bounds: the art is missing, so a sprite is a unit square at its scale.
    public Bounds GetUntrimmedBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(scale.x, scale.y, 0f));
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; } = new Vector2(50f, 50f);
}

public class tk2dFontData : MonoBehaviour
{
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    // The font's glyphs are missing: each is taken as half a unit wide and a unit high, centred.
    const float GlyphWidth = 0.5f, LineHeight = 1f;

    public string text { get; set; } = "";
    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;
    public tk2dFontData font { get; set; }

    // Builds the mesh from the values set; nothing is drawn here.
    public void Commit()
    {
    }

    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        string[] lines = str.Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Mathf.Max(longest, line.Length);
        }
        return new Bounds(Vector3.zero, new Vector3(longest * GlyphWidth * scale.x, lines.Length * LineHeight * scale.y, 0f));
    }
}
