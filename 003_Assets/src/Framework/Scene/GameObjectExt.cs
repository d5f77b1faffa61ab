using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

/// <summary>Small animations of a GameObject over HOTween; fades act on the alpha of tk2d sprites and text meshes.</summary>
public static class GameObjectExt
{
    #region Transform

    /// <summary>Pops up from nothing to full size.</summary>
    public static Tweener Popup(this GameObject go, float duration)
    {
        go.SetActive(true);
        go.transform.localScale = Vector3.zero;
        return HOTween.To(go.transform, duration, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
    }

    /// <summary>Jumps up by height and back, count times, each jump taking duration.</summary>
    public static Tweener Bounce(this GameObject go, float duration, int count, float height = 0.2f, TweenDelegate.TweenCallback onComplete = null)
    {
        TweenParms parms = new TweenParms()
            .Prop("localPosition", go.transform.localPosition + new Vector3(0f, height, 0f))
            .Ease(EaseType.EaseOutQuad)
            .Loops(count * 2, LoopType.Yoyo);
        if (onComplete != null)
        {
            parms.OnComplete(onComplete);
        }
        return HOTween.To(go.transform, duration / 2f, parms);
    }

    /// <summary>Rocks by angle degrees (about z) and back, twice, within duration.</summary>
    public static Tweener ShakeRot(this GameObject go, float duration, float angle)
    {
        return HOTween.To(go.transform, duration / 4f, new TweenParms()
            .Prop("localEulerAngles", new Vector3(0f, 0f, angle))
            .Ease(EaseType.EaseInOutQuad)
            .Loops(4, LoopType.Yoyo));
    }

    /// <summary>Turns by angle degrees about z within duration.</summary>
    public static Tweener Rotate(this GameObject go, float angle, float duration)
    {
        return HOTween.To(go.transform, duration, new TweenParms()
            .Prop("localEulerAngles", go.transform.localEulerAngles + new Vector3(0f, 0f, angle))
            .Ease(EaseType.Linear));
    }

    #endregion

    #region Alpha

    /// <summary>Shows up to alpha and goes out again, count times within duration.</summary>
    public static void Blink2(this GameObject go, int count, float duration, float alpha)
    {
        foreach (Component part in Parts(go, false))
        {
            Fade(part, 0f, alpha, duration / (count * 2), new TweenParms().Loops(count * 2, LoopType.Yoyo));
        }
    }

    public static void FadeIn(this GameObject go, float duration)
    {
        go.SetActive(true);
        Parts(go, false).ForEach(part => Fade(part, 0f, 1f, duration, new TweenParms()));
    }

    public static void FadeOut(this GameObject go, float duration)
    {
        Parts(go, false).ForEach(part => Fade(part, -1f, 0f, duration, new TweenParms()));
    }

    public static void FadeInRecursively(this GameObject go, float duration)
    {
        go.SetActive(true);
        Parts(go, true).ForEach(part => Fade(part, 0f, 1f, duration, new TweenParms()));
    }

    public static void FadeOutRecursively(this GameObject go, float duration)
    {
        Parts(go, true).ForEach(part => Fade(part, -1f, 0f, duration, new TweenParms()));
    }

    public static void PopupFadeIn(this GameObject go, float duration)
    {
        go.Popup(duration);
        go.FadeIn(duration);
    }

    static List<Component> Parts(GameObject go, bool recursive)
    {
        List<Component> parts = new List<Component>();
        parts.AddRange(recursive ? go.GetComponentsInChildren<tk2dBaseSprite>(true) : go.GetComponents<tk2dBaseSprite>());
        parts.AddRange(recursive ? go.GetComponentsInChildren<tk2dTextMesh>(true) : go.GetComponents<tk2dTextMesh>());
        return parts;
    }

    // From alpha 'from' (the present one if negative) to 'to'.
    static void Fade(Component part, float from, float to, float duration, TweenParms parms)
    {
        tk2dTextMesh mesh = part as tk2dTextMesh;
        Color color = mesh != null ? mesh.color : ((tk2dBaseSprite)part).color;
        if (from >= 0f)
        {
            color.a = from;
            if (mesh != null)
            {
                mesh.color = color;
            }
            else
            {
                ((tk2dBaseSprite)part).color = color;
            }
        }
        color.a = to;
        HOTween.To(part, duration, parms.Prop("color", color));
    }

    #endregion
}

namespace BMCommon
{
    public static class GameObjectExt2
    {
        public static Tweener Popup(GameObject go, float duration)
        {
            return go.Popup(duration);
        }
    }
}
