// Plain stand-in for DOTween's settings and control extensions (ease, loops, delay, callbacks, sequence building, kill).
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// These setters write without any check, so a null tween throws; DOTween returns a null or
		/// killed tween unchanged.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t) => s.Add(s.duration, t, null);

		public static Sequence Join(this Sequence s, Tween t) => s.Add(s.lastAt, t, null);

		public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t, null);

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Add(s.duration, null, callback);

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.Add(atPosition, null, callback);
	}

	public static class TweenExtensions
	{
		// complete: jump to the end values and raise OnComplete first.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (!t.Active)
				return;
			if (complete)
				t.Complete();
			t.killed = true;
		}

		public static bool IsPlaying(this Tween t) => t.Active;
	}
}
