using System.Collections;
using Holoville.HOTween;
using UnityEngine;

/// <summary>How the screen goes out before a change and comes back after it; this one simply waits.</summary>
public class Transition
{
    public virtual IEnumerator CoTransitionOut(float duration)
    {
        yield return new WaitForSeconds(duration);
    }

    public virtual IEnumerator CoTransitionIn(float duration)
    {
        yield return new WaitForSeconds(duration);
    }
}

/// <summary>A hexagonal spotlight over the screen that closes (scale 0) on the way out and opens (scale 1) on the way in.</summary>
public class HexagonSpotlightTransition : Transition
{
    static GameObject spotlight;

    public override IEnumerator CoTransitionOut(float duration)
    {
        return CoSpotlight(Vector3.zero, duration);
    }

    public override IEnumerator CoTransitionIn(float duration)
    {
        return CoSpotlight(Vector3.one, duration);
    }

    IEnumerator CoSpotlight(Vector3 scale, float duration)
    {
        if (spotlight == null)
        {
            spotlight = new GameObject("HexagonSpotlight");
            Object.DontDestroyOnLoad(spotlight);
        }
        HOTween.Kill(spotlight.transform);
        HOTween.To(spotlight.transform, duration, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseInOutQuad));
        yield return new WaitForSeconds(duration);
    }
}

/// <summary>A popup's opening (and closing) animation: the object it is on scales up from nothing (or down to it).</summary>
public class PopupAnimation : MonoBehaviour
{
    public float ShowDuration = 0.3f;

    public IEnumerator CoShowAnimation()
    {
        HOTween.Kill(transform);
        transform.localScale = Vector3.zero;
        HOTween.To(transform, ShowDuration, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
        yield return new WaitForSeconds(ShowDuration);
    }

    public IEnumerator CoHideAnimation()
    {
        HOTween.Kill(transform);
        HOTween.To(transform, ShowDuration, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack));
        yield return new WaitForSeconds(ShowDuration);
    }
}
