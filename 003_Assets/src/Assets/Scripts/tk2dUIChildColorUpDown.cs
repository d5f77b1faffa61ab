/*
 * Makes a pressable tk2d UI item dim its children while held. Start walks every tk2d sprite, tk2d
 * text mesh and plain TextMesh under this object and records each one's current color as its up
 * color. OnEnable and OnDisable hook this component to the item's down and up events. On a press,
 * every recorded child tweens to the shared downColor. On release, each child tweens back to its
 * own recorded color.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUIChildColorUpDown : MonoBehaviour {
	
	/// <summary>
	/// Single target color for every child while pressed, unlike the up colors, which are kept per
	/// child.
	/// </summary>
	public Color downColor = Color.white;

	private List<Tk2dColorSprite> tk2dSprites = new List<Tk2dColorSprite>();
	private List<Tk2dColorTextMesh> tk2dTextMeshs = new List<Tk2dColorTextMesh>();
	private List<ColorTextMesh> textMeshs = new List<ColorTextMesh>();
	
    /// <summary>
    /// Pairs a sprite with the color it had at Start. A release tweens back to that color, so later
    /// color changes made elsewhere are overwritten. The two classes below do the same for text
    /// meshes.
    /// </summary>
    private class Tk2dColorSprite
    {
        public tk2dBaseSprite tk2dSprite;
        public Color upColor = Color.white;
    }

    private class Tk2dColorTextMesh 
    {
        public tk2dTextMesh tk2dTextMesh;
        public Color upColor = Color.white;
    }

    private class ColorTextMesh
    {
        public TextMesh textMesh;
        public Color upColor = Color.white;
    }

    void Start ()
    {
        // The true argument also collects inactive children, so objects hidden at Start are still
        // recolored once shown. Components on this object itself are included as well.
        tk2dBaseSprite[] childTk2dSprites = GetComponentsInChildren<tk2dBaseSprite>(true);
        tk2dTextMesh[] childTk2dTextMeshs = GetComponentsInChildren<tk2dTextMesh>(true);
        TextMesh[] childTextMeshs = GetComponentsInChildren<TextMesh>(true);

        foreach (tk2dBaseSprite tk2dSprite in childTk2dSprites)
        {
            Tk2dColorSprite colorSprite = new Tk2dColorSprite();
            colorSprite.tk2dSprite = tk2dSprite;
            colorSprite.upColor = tk2dSprite.color;
            tk2dSprites.Add(colorSprite);
        }

        foreach (tk2dTextMesh childTk2dTextMesh in childTk2dTextMeshs)
        {
            Tk2dColorTextMesh colorTextMesh = new Tk2dColorTextMesh();
            colorTextMesh.tk2dTextMesh = childTk2dTextMesh;
            colorTextMesh.upColor = childTk2dTextMesh.color;
            tk2dTextMeshs.Add(colorTextMesh);
        }

        foreach (TextMesh childTextMesh in childTextMeshs)
        {
            ColorTextMesh colorTextMesh = new ColorTextMesh();
            colorTextMesh.textMesh = childTextMesh;
            colorTextMesh.upColor = childTextMesh.color;
            textMeshs.Add(colorTextMesh);
        }
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so a disabled item gets no events and
    /// re-enabling never subscribes twice. The first OnEnable runs before Start, so a press then
    /// finds empty lists and changes nothing.
    /// </summary>
    void OnEnable ()
	{
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        if (item != null)
        {
            item.OnDownUIItem += OnDown;
            item.OnUpUIItem += OnUp;
        }
	}
	
	void OnDisable ()
	{
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        if (item != null)
        {
            item.OnDownUIItem -= OnDown;
            item.OnUpUIItem -= OnUp;
        }
	}

	void OnDown (tk2dUIItem item)
	{
        SetColor(true);
	}
	
	void OnUp (tk2dUIItem item)
	{
        SetColor(false);
	}


    void SetColor(bool isDown)
    {
        foreach(Tk2dColorSprite colorSprite in tk2dSprites)
        {
            // The running tween on the target is killed first, so a quick press and release never
            // leaves two 0.2-second tweens fighting over the same color.
            HOTween.Kill(colorSprite.tk2dSprite);
            HOTween.To(colorSprite.tk2dSprite, 0.2f, "color", isDown ? downColor : colorSprite.upColor);
        }

        foreach (Tk2dColorTextMesh colorTextMesh in tk2dTextMeshs)
        {
            HOTween.Kill(colorTextMesh.tk2dTextMesh);
            HOTween.To(colorTextMesh.tk2dTextMesh, 0.2f, "color", isDown ? downColor : colorTextMesh.upColor);
        }

        foreach (ColorTextMesh colorTextMesh in textMeshs)
        {
            // A plain TextMesh is recolored through its renderer's material rather than through
            // the component.
            HOTween.Kill(colorTextMesh.textMesh.GetComponent<Renderer>().material);
            HOTween.To(colorTextMesh.textMesh.GetComponent<Renderer>().material, 0.2f, "color", isDown ? downColor : colorTextMesh.upColor);
        }
    }


}
