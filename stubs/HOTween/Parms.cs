// Stand-in for HOTween's tween settings and plug-ins (TweenParms, SequenceParms, Plugins.PlugVector3X/Y,
// PlugQuaternion): what a tween animates (fields or properties of its target, set by reflection) and how.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenParms<T> where T : ABSTweenParms<T>
    {
        string id;
        int intId = -1, loops = 1;
        LoopType loopType;
        Action onComplete, onStepComplete, onUpdate;

        public T Id(string id)
        {
            this.id = id;
            return (T)this;
        }

        public T IntId(int intId)
        {
            this.intId = intId;
            return (T)this;
        }

        // -1 loops forever.
        public T Loops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return (T)this;
        }

        public T OnComplete(TweenDelegate.TweenCallback callback)
        {
            onComplete = () => callback();
            return (T)this;
        }

        public T OnStepComplete(TweenDelegate.TweenCallbackWParms callback, params object[] parms)
        {
            onStepComplete = () => callback(new TweenEvent(parms));
            return (T)this;
        }

        public T OnUpdate(TweenDelegate.TweenCallback callback)
        {
            onUpdate = () => callback();
            return (T)this;
        }

        public T OnUpdate(TweenDelegate.TweenCallbackWParms callback, params object[] parms)
        {
            onUpdate = () => callback(new TweenEvent(parms));
            return (T)this;
        }

        internal void ApplyTo(ABSTween t)
        {
            t.id = id;
            t.intId = intId;
            t.loops = loops;
            t.loopType = loopType;
            t.onComplete = onComplete;
            t.onStepComplete = onStepComplete;
            t.onUpdate = onUpdate;
        }
    }

    // One animated field or property; values are tweened as lists of floats (Quaternions as Euler angles).
    sealed class PropTween
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        readonly string name;
        readonly object end;
        readonly bool relative;
        readonly int axis = -1;
        internal readonly EaseType? ease;
        PropertyInfo property;
        FieldInfo field;
        Type type;
        float[] from, change;

        internal PropTween(string name, object endValOrPlugin)
        {
            this.name = name;
            end = endValOrPlugin;
            if (endValOrPlugin is ABSTweenPlugin plug)
            {
                end = plug.end;
                relative = plug.relative;
                axis = plug.axis;
                ease = plug.ease;
            }
        }

        internal void Start(object target)
        {
            for (Type t = target.GetType(); t != null && property == null && field == null; t = t.BaseType)
            {
                property = t.GetProperty(name, Members);
                field = t.GetField(name, Members);
            }
            type = property?.PropertyType ?? field?.FieldType;
            if (type == null)
            {
                Debug.LogWarning("HOTween: " + target.GetType().Name + " has no " + name);
                return;
            }
            from = Values(property != null ? property.GetValue(target) : field.GetValue(target));
            float[] to = Values(end);
            change = new float[from.Length];
            for (int i = 0; i < from.Length; i++)
            {
                float e = to[axis < 0 ? i : 0];
                change[i] = axis >= 0 && i != axis ? 0f : relative ? e : e - from[i];
            }
        }

        // k: the eased fraction of the change; lap: the loops done so far when they add up (LoopType.Incremental).
        internal void Set(object target, float k, int lap)
        {
            if (type == null)
            {
                return;
            }
            float[] v = axis >= 0 ? Values(property != null ? property.GetValue(target) : field.GetValue(target)) : new float[from.Length];
            for (int i = 0; i < v.Length; i++)
            {
                if (axis < 0 || i == axis)
                {
                    v[i] = from[i] + change[i] * (k + lap);
                }
            }
            object value = Make(v);
            if (property != null)
            {
                property.SetValue(target, value);
            }
            else
            {
                field.SetValue(target, value);
            }
        }

        static float[] Values(object v)
        {
            switch (v)
            {
                case float f:
                    return new[] { f };
                case int n:
                    return new float[] { n };
                case Vector2 a:
                    return new[] { a.x, a.y };
                case Vector3 a:
                    return new[] { a.x, a.y, a.z };
                case Color c:
                    return new[] { c.r, c.g, c.b, c.a };
                case Quaternion q:
                    return Values(q.eulerAngles);
                default:
                    throw new ArgumentException("HOTween can't tween a " + v?.GetType().Name);
            }
        }

        object Make(float[] v)
        {
            if (type == typeof(int))
            {
                return (int)Math.Round(v[0]);
            }
            if (type == typeof(Vector2))
            {
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Vector3))
            {
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type == typeof(Color))
            {
                return new Color(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Quaternion))
            {
                return Quaternion.Euler(v[0], v[1], v[2]);
            }
            return v[0];
        }
    }
}

namespace Holoville.HOTween
{
    public class TweenParms : ABSTweenParms<TweenParms>
    {
        readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        EaseType ease = EaseType.EaseOutQuad;
        float amplitude = HOTween.DefaultOvershoot, period, delay;

        public TweenParms Prop(string propName, object endValOrPlugin)
        {
            props.Add(new KeyValuePair<string, object>(propName, endValOrPlugin));
            return this;
        }

        // amplitude: the overshoot of Back eases or the amplitude of Elastic ones; period (seconds): Elastic's.
        public TweenParms Ease(EaseType easeType, float amplitude = HOTween.DefaultOvershoot, float period = 0f)
        {
            ease = easeType;
            this.amplitude = amplitude;
            this.period = period;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        internal void ApplyTo(Tweener t)
        {
            base.ApplyTo(t);
            props.ForEach(p => t.props.Add(new PropTween(p.Key, p.Value)));
            t.ease = ease;
            t.amplitude = amplitude;
            t.period = period;
            t.delay = delay;
        }
    }

    public class SequenceParms : ABSTweenParms<SequenceParms>
    {
    }
}

namespace Holoville.HOTween.Plugins
{
    public abstract class ABSTweenPlugin
    {
        internal object end;
        internal EaseType? ease;
        internal bool relative;
        internal int axis = -1;
    }

    public class PlugVector3X : ABSTweenPlugin
    {
        public PlugVector3X(float endVal, EaseType easeType)
        {
            end = endVal;
            ease = easeType;
            axis = 0;
        }
    }

    public class PlugVector3Y : ABSTweenPlugin
    {
        public PlugVector3Y(float endVal, EaseType easeType)
        {
            end = endVal;
            ease = easeType;
            axis = 1;
        }
    }

    // Tweens a Quaternion through Euler angles.
    public class PlugQuaternion : ABSTweenPlugin
    {
        public PlugQuaternion(Vector3 endVal, EaseType easeType, bool isRelative)
        {
            end = endVal;
            ease = easeType;
            relative = isRelative;
        }

        // Euler angles are tweened as given, so a turn may always go beyond 360 degrees.
        public PlugQuaternion Beyond360()
        {
            return this;
        }
    }
}
