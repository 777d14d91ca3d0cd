// Plain stand-in for DOTween's Transform shortcuts and its UI module: move, scale, rotate, shake, fade, type text, resize.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		internal static Vector3 Lerp(Vector3 a, Vector3 b, float e)
		{
			return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
		}

		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
		{
			return new ValueTweener(duration, t, () => { var a = t.localPosition; return e => t.localPosition = Lerp(a, endValue, e); });
		}

		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping)
		{
			return ValueTweener.Float(t, duration, () => t.localPosition.x, endValue, x =>
			{
				var p = t.localPosition;
				t.localPosition = new Vector3(snapping ? (float)Math.Round(x) : x, p.y, p.z);
			});
		}

		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
		{
			return ValueTweener.Float(t, duration, () => t.localPosition.y, endValue, y => { var p = t.localPosition; t.localPosition = new Vector3(p.x, y, p.z); });
		}

		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
		{
			return new ValueTweener(duration, t, () => { var a = t.localScale; return e => t.localScale = Lerp(a, endValue, e); });
		}

		public static Tweener DOScale(this Transform t, float endValue, float duration)
		{
			return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleY(this Transform t, float endValue, float duration)
		{
			return ValueTweener.Float(t, duration, () => t.localScale.y, endValue, y => { var s = t.localScale; t.localScale = new Vector3(s.x, y, s.z); });
		}

		// Fast: the shortest turn to endValue on each axis; LocalAxisAdd: endValue is added to the current angles.
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new ValueTweener(duration, t, () =>
			{
				var a = t.localRotation.eulerAngles;
				var b = mode == RotateMode.LocalAxisAdd
					? new Vector3(a.x + endValue.x, a.y + endValue.y, a.z + endValue.z)
					: new Vector3(a.x + Wrap(endValue.x - a.x), a.y + Wrap(endValue.y - a.y), a.z + Wrap(endValue.z - a.z));
				return e => t.localRotation = Quaternion.Euler(Lerp(a, b, e));
			});
		}

		static float Wrap(float angle) => angle - 360f * (float)Math.Round(angle / 360f);

		// Passes through vibrato*duration random offsets around the start, shrinking, each turning away from the
		// last by 180° ± randomness; ends exactly at the start.
		public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness)
		{
			return new ValueTweener(duration, t, () =>
			{
				var a = t.localPosition;
				int n = Math.Max(2, (int)(vibrato * duration));
				var points = new Vector3[n + 1];
				float angle = UnityEngine.Random.Range(0f, 360f);
				for (int i = 1; i < n; i++)
				{
					angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
					float r = strength * (n - i + 1) / n, rad = angle * (float)Math.PI / 180f;
					points[i] = new Vector3(r * (float)Math.Cos(rad), r * (float)Math.Sin(rad), 0f);
				}
				return e =>
				{
					float p = e * n;
					int i = Math.Min((int)p, n - 1);
					var o = Lerp(points[i], points[i + 1], p - i);
					t.localPosition = new Vector3(a.x + o.x, a.y + o.y, a.z + o.z);
				};
			}).SetEase(Ease.Linear);
		}

		// Adds only its own change each frame, so it composes with other moves of the same transform.
		public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration)
		{
			return new ValueTweener(duration, t, () =>
			{
				float last = 0f;
				return e =>
				{
					float k = e - last;
					last = e;
					var p = t.localPosition;
					t.localPosition = new Vector3(p.x + byValue.x * k, p.y + byValue.y * k, p.z + byValue.z * k);
				};
			});
		}
	}

	public static class DOTweenModuleUI
	{
		static Tweener Fade(Graphic g, float endValue, float duration)
		{
			return ValueTweener.Float(g, duration, () => g.color.a, endValue, a => { var c = g.color; g.color = new Color(c.r, c.g, c.b, a); });
		}

		public static Tweener DOFade(this Image target, float endValue, float duration) => Fade(target, endValue, duration);

		public static Tweener DOFade(this RawImage target, float endValue, float duration) => Fade(target, endValue, duration);

		public static Tweener DOFade(this Text target, float endValue, float duration) => Fade(target, endValue, duration);

		// Types endValue in, letter by letter.
		public static Tweener DOText(this Text target, string endValue, float duration)
		{
			return new ValueTweener(duration, target, () => e => target.text = endValue.Substring(0, (int)Math.Round(endValue.Length * e)));
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
		{
			return new ValueTweener(duration, target, () =>
			{
				var a = target.sizeDelta;
				return e => target.sizeDelta = new Vector2(a.x + (endValue.x - a.x) * e, a.y + (endValue.y - a.y) * e);
			});
		}
	}
}
