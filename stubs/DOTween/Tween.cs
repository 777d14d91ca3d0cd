// Plain stand-in for DOTween (DG.Tweening): tweens, sequences and the hidden updater that drives them each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
	public delegate void DOSetter<in T>(T pNewValue);

	// The hidden "[DOTween]" object's script: advances every live tween once per frame.
	internal class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Tick(Time.deltaTime);
		}
	}
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InSine, OutSine, InQuad, OutQuad }

	public enum LoopType { Restart, Yoyo }

	public enum RotateMode { Fast, LocalAxisAdd }

	public abstract class Tween
	{
		internal float delay, duration, elapsed;
		internal int loops = 1, frame;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal UnityEngine.Object target;
		internal bool started, completed, killed;

		internal Tween(float duration, UnityEngine.Object target)
		{
			this.duration = duration;
			this.target = target;
			DOTween.Add(this);
		}

		internal bool Active => !killed && !completed;

		internal bool Dead => target is not null && target == null;

		// Reads the start values when the tween actually starts (after its delay).
		internal abstract void Begin();

		// Shows the tween at eased progress e (0..1) within one loop.
		internal abstract void Render(float e);

		// Puts the tween at 'time' seconds after it was started (its delay included); true once it has ended.
		internal bool Goto(float time)
		{
			if (killed)
				return true;
			if (Dead)
			{
				killed = true; // its object was destroyed: dropped silently
				return true;
			}
			if (time < delay)
				return false;
			if (!started)
			{
				started = true;
				Begin();
			}
			float t = time - delay;
			if (loops >= 0 && t >= duration * loops)
			{
				Render(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
				if (killed)
					return true;
				if (!completed)
				{
					completed = true;
					onComplete?.Invoke();
				}
				return true;
			}
			int n = duration > 0f ? (int)(t / duration) : 0;
			float p = duration > 0f ? t / duration - n : 1f;
			Render(Eval(loopType == LoopType.Yoyo && n % 2 == 1 ? 1f - p : p));
			return false;
		}

		internal void Complete()
		{
			if (loops >= 0)
				Goto(float.PositiveInfinity);
		}

		float Eval(float p)
		{
			switch (ease)
			{
				case Ease.InSine: return 1f - (float)Math.Cos(p * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
				case Ease.InQuad: return p * p;
				case Ease.OutQuad: return p * (2f - p);
				default: return p;
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener(float duration, UnityEngine.Object target) : base(duration, target) { }
	}

	// A tweener whose start is read by 'begin', which answers the setter for the eased progress.
	internal sealed class ValueTweener : Tweener
	{
		readonly Func<Action<float>> begin;
		Action<float> set;

		internal ValueTweener(float duration, UnityEngine.Object target, Func<Action<float>> begin) : base(duration, target)
		{
			this.begin = begin;
		}

		internal override void Begin() { set = begin(); }

		internal override void Render(float e) { set(e); }

		internal static Tweener Float(UnityEngine.Object target, float duration, Func<float> get, float to, Action<float> set)
		{
			return new ValueTweener(duration, target, () => { float a = get(); return e => set(a + (to - a) * e); });
		}
	}

	// A timeline of tweens and callbacks; the tweens in it are driven by it, not on their own.
	public sealed class Sequence : Tween
	{
		readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
		internal float lastAt;
		float prev = -1f;

		internal Sequence() : base(0f, null)
		{
			ease = Ease.Linear;
		}

		internal Sequence Add(float at, Tween tween, TweenCallback callback)
		{
			if (tween != null)
			{
				DOTween.tweens.Remove(tween);
				lastAt = at;
				duration = Math.Max(duration, at + tween.delay + tween.duration * Math.Max(1, tween.loops));
			}
			else
				duration = Math.Max(duration, at);
			int i = items.FindIndex(x => x.at > at); // kept in time order
			items.Insert(i < 0 ? items.Count : i, (at, tween, callback));
			return this;
		}

		internal override void Begin() { }

		internal override void Render(float e)
		{
			if (items.Exists(x => x.tween != null && x.tween.Dead))
			{
				killed = true; // a tween in it lost its object: the whole sequence is dropped silently
				return;
			}
			float time = e >= 1f ? float.PositiveInfinity : e * duration;
			if (time < prev)
				prev = -1f;
			for (int i = 0; i < items.Count && items[i].at <= time; i++)
			{
				var (at, tween, callback) = items[i];
				if (callback != null)
				{
					if (at > prev)
						callback();
				}
				else
					tween.Goto(time - at);
			}
			prev = time;
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent updater;

		internal static void Add(Tween tween)
		{
			if (updater == null) // first use
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<DOTweenComponent>();
			}
			tween.frame = Time.frameCount;
			tweens.Add(tween);
		}

		// A tween first moves on the frame after the one it was made in.
		internal static void Tick(float deltaTime)
		{
			foreach (var t in tweens.ToArray())
			{
				if (t.Active && t.frame != Time.frameCount)
				{
					t.elapsed += deltaTime;
					try { t.Goto(t.elapsed); }
					catch (Exception e) // a failing tween is logged and dropped; the others go on
					{
						t.killed = true;
						Engine.Exceptions.Add(e);
						Debug.LogException(e);
					}
				}
			}
			tweens.RemoveAll(t => !t.Active);
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return ValueTweener.Float(null, duration, () => startValue, endValue, x => setter(x));
		}

		public static bool IsTweening(object target)
		{
			return tweens.Exists(t => t.Active && target != null && (object)t.target == target);
		}

		public static int Kill(object target)
		{
			int n = 0;
			foreach (var t in tweens)
			{
				if (t.Active && target != null && (object)t.target == target)
				{
					t.killed = true;
					n++;
				}
			}
			return n;
		}
	}
}
