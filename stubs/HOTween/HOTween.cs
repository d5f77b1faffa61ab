// Stand-in for HOTween (Holoville.HOTween): the static entry point, ease curves and enums. Tweens run on
// the engine's clock: a hidden DontDestroyOnLoad object's Update advances them by Time.deltaTime.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInQuad, EaseOutQuad, EaseInOutQuad,
        EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInBack, EaseOutBack, EaseInOutBack,
        EaseInElastic, EaseOutElastic, EaseInOutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public class TweenEvent
    {
        internal TweenEvent(object[] parms) { this.parms = parms; }

        public object[] parms { get; }
    }

    public static class HOTween
    {
        internal static readonly List<ABSTween> tweens = new List<ABSTween>();
        static HOTweenComponent host;

        public static Tweener To(object target, float duration, string propName, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue));
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            return new Tweener(target, duration, parms);
        }

        // The filter is a tween, its string id, its int id or a target that it (or a tween in it) animates.
        public static int Kill(object filter)
        {
            List<ABSTween> found = Matching(filter);
            found.ForEach(t => t.Kill());
            return found.Count;
        }

        public static int Complete(object filter)
        {
            List<ABSTween> found = Matching(filter);
            found.ForEach(t => t.Complete());
            return found.Count;
        }

        static List<ABSTween> Matching(object f)
        {
            return tweens.FindAll(t => t == f || f is string s && t.id == s || f is int i && t.intId == i || t.Animates(f));
        }

        internal static void Add(ABSTween t)
        {
            if (host == null)
            {
                GameObject go = new GameObject("HOTween");
                host = go.AddComponent<HOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (ABSTween t in tweens.ToArray())
            {
                if (t.killed || !t.playing)
                {
                    continue;
                }
                if (t.TargetDestroyed)
                {
                    t.Kill();
                    continue;
                }
                t.Step(dt);
            }
        }

        #region Ease curves
        internal const float DefaultOvershoot = 1.70158f;

        // Position p (0..1) through a loop to the eased fraction of the change, by Penner's equations.
        internal static float Ease(EaseType e, float p, float amplitude, float period)
        {
            if (e == EaseType.Linear)
            {
                return p;
            }
            int family = ((int)e - 1) / 3, kind = ((int)e - 1) % 3;
            if (family == 3)
            {
                return Elastic(kind, p, amplitude, period);
            }
            if (family == 2 && kind == 2)
            {
                amplitude *= 1.525f;
            }
            switch (kind)
            {
                case 0:
                    return EaseIn(family, p, amplitude);
                case 1:
                    return 1f - EaseIn(family, 1f - p, amplitude);
                default:
                    return p < 0.5f ? EaseIn(family, 2f * p, amplitude) * 0.5f : 1f - EaseIn(family, 2f - 2f * p, amplitude) * 0.5f;
            }
        }

        static float EaseIn(int family, float p, float s)
        {
            return family == 0 ? p * p : family == 1 ? p * p * p : p * p * ((s + 1f) * p - s);
        }

        // kind: 0 in, 1 out, 2 in-out; period as a fraction of the duration.
        static float Elastic(int kind, float p, float a, float period)
        {
            if (p <= 0f || p >= 1f)
            {
                return p;
            }
            float per = period > 0f ? period : kind == 2 ? 0.45f : 0.3f;
            float s = a < 1f ? per / 4f : per / (2f * MathF.PI) * MathF.Asin(1f / a);
            float w = 2f * MathF.PI / per;
            a = Math.Max(a, 1f);
            if (kind == 1)
            {
                return a * MathF.Pow(2f, -10f * p) * MathF.Sin((p - s) * w) + 1f;
            }
            float q = kind == 0 ? p - 1f : 2f * p - 1f;
            float v = a * MathF.Pow(2f, -10f * Math.Abs(q)) * MathF.Sin((q - s) * w);
            return kind == 0 ? -v : q < 0f ? -0.5f * v : 0.5f * v + 1f;
        }
        #endregion
    }

    class HOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            HOTween.Update(Time.deltaTime);
        }
    }
}
