// Stand-in for HOTween's tweens (Holoville.HOTween.Core.ABSTween, Tweener, Sequence, TweenDelegate): each keeps
// its own time, loops and callbacks; a Sequence lays tweens and callbacks out on one timeline.
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent callbackData);
    }

    public abstract class ABSTween
    {
        internal string id;
        internal int intId = -1;
        internal int loops = 1;
        internal LoopType loopType;
        internal float duration, delay;
        internal Action onComplete, onStepComplete, onUpdate;
        internal bool playing = true, started, isComplete, killed;
        internal int loopsDone;
        internal float loopTime;

        // The time a Sequence gives this tween (one loop if it loops forever).
        internal float Span
        {
            get { return loops < 0 ? duration : duration * loops; }
        }

        internal float Elapsed
        {
            get { return loopsDone * duration + loopTime; }
        }

        internal virtual bool TargetDestroyed
        {
            get { return false; }
        }

        internal abstract void Startup();

        // Shows the state at time 'to' of the current loop, having come from 'from'.
        internal abstract void Show(float from, float to, bool callbacks);

        internal abstract bool Animates(object target);

        public void Kill()
        {
            killed = true;
            HOTween.tweens.Remove(this);
        }

        public IEnumerator WaitForCompletion()
        {
            while (!isComplete && !killed)
            {
                yield return null;
            }
        }

        // Infinite loops never complete.
        internal void Complete()
        {
            if (loops >= 0 && !killed)
            {
                delay = 0f;
                Advance(float.PositiveInfinity, true);
            }
        }

        internal void Step(float dt)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
                dt = -delay;
                delay = 0f;
            }
            Advance(dt, true);
        }

        internal void Advance(float dt, bool callbacks)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            while (!isComplete && !killed)
            {
                float t = loopTime + dt;
                if (t < duration || loops < 0 && duration <= 0f)
                {
                    t = Math.Min(t, Math.Max(duration, 0f));
                    Show(loopTime, t, callbacks);
                    loopTime = t;
                    if (callbacks)
                    {
                        onUpdate?.Invoke();
                    }
                    return;
                }
                dt = t - duration;
                Show(loopTime, duration, callbacks);
                loopTime = 0f;
                loopsDone++;
                if (callbacks)
                {
                    onUpdate?.Invoke();
                    onStepComplete?.Invoke();
                }
                if (loops >= 0 && loopsDone >= loops)
                {
                    isComplete = true;
                    HOTween.tweens.Remove(this);
                    if (callbacks)
                    {
                        onComplete?.Invoke();
                    }
                }
            }
        }

        internal void Rewind()
        {
            if (started)
            {
                loopsDone = 0;
                loopTime = 0f;
                isComplete = false;
                Show(0f, 0f, false);
            }
        }
    }
}

namespace Holoville.HOTween
{
    public class Tweener : ABSTween
    {
        readonly object target;
        internal readonly List<PropTween> props = new List<PropTween>();
        internal EaseType ease;
        internal float amplitude, period;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            parms.ApplyTo(this);
            HOTween.Add(this);
        }

        internal override bool TargetDestroyed
        {
            get { return target == null || target is UnityEngine.Object o && o == null; }
        }

        internal override void Startup()
        {
            if (!TargetDestroyed)
            {
                props.ForEach(p => p.Start(target));
            }
        }

        internal override void Show(float from, float to, bool callbacks)
        {
            if (TargetDestroyed)
            {
                return;
            }
            bool back = loopType == LoopType.Yoyo && loopsDone % 2 == 1;
            float position = duration > 0f ? (back ? duration - to : to) / duration : 1f;
            float per = duration > 0f ? period / duration : 0f;
            int lap = loopType == LoopType.Incremental ? loopsDone : 0;
            foreach (PropTween p in props)
            {
                p.Set(target, HOTween.Ease(p.ease ?? ease, position, amplitude, per), lap);
            }
        }

        internal override bool Animates(object target)
        {
            return ReferenceEquals(this.target, target);
        }
    }

    public class Sequence : ABSTween
    {
        sealed class Item
        {
            internal float time;
            internal ABSTween tween;
            internal TweenDelegate.TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();

        public Sequence() : this(null)
        {
        }

        public Sequence(SequenceParms parms)
        {
            playing = false;
            parms?.ApplyTo(this);
            HOTween.Add(this);
        }

        public void Play()
        {
            playing = true;
        }

        #region Building
        public float Insert(float time, ABSTween tween)
        {
            HOTween.tweens.Remove(tween);
            return Add(new Item { time = time, tween = tween }, time + tween.Span);
        }

        public float Append(ABSTween tween)
        {
            return Insert(duration, tween);
        }

        public float AppendInterval(float interval)
        {
            duration += interval;
            return duration;
        }

        public float InsertCallback(float time, TweenDelegate.TweenCallback callback)
        {
            return Add(new Item { time = time, callback = callback }, time);
        }

        float Add(Item item, float end)
        {
            items.Insert(items.FindLastIndex(x => x.time <= item.time) + 1, item);
            duration = Math.Max(duration, end);
            return duration;
        }
        #endregion

        // As HOTween does: runs each tween to its end in order (so each starts where the one before left
        // its target), then rewinds them all in reverse order.
        internal override void Startup()
        {
            foreach (Item it in items)
            {
                it.tween?.Advance(it.tween.Span, false);
            }
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].tween?.Rewind();
            }
        }

        internal override void Show(float from, float to, bool callbacks)
        {
            if (loopType == LoopType.Yoyo && loopsDone % 2 == 1)
            {
                from = duration - from;
                to = duration - to;
                callbacks = false;
            }
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].tween != null && items[i].time > to && items[i].tween.Elapsed > 0f)
                {
                    items[i].tween.Rewind();
                }
            }
            foreach (Item it in items)
            {
                if (killed || it.time > to)
                {
                    return;
                }
                if (it.tween == null)
                {
                    if (callbacks && (it.time >= from && it.time < to || it.time == to && to == duration))
                    {
                        it.callback();
                    }
                    continue;
                }
                if (it.tween.killed)
                {
                    continue;
                }
                float want = Math.Min(to - it.time, it.tween.Span), have = it.tween.Elapsed;
                if (want < have)
                {
                    it.tween.Rewind();
                    have = 0f;
                }
                if (want > have || !it.tween.started)
                {
                    it.tween.Advance(want - have, callbacks);
                }
            }
        }

        internal override bool Animates(object target)
        {
            return items.Exists(it => it.tween != null && it.tween.Animates(target));
        }

        internal override bool TargetDestroyed
        {
            get { return items.Exists(it => it.tween != null) && items.TrueForAll(it => it.tween == null || it.tween.TargetDestroyed); }
        }
    }
}
