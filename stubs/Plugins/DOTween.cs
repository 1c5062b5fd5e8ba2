// Stand-in for DOTween (DG.Tweening, not rebuilt): tweens really run over the engine's frames,
// interpolate their targets and fire their callbacks, since the game's flow waits on them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

	public abstract class Tween
	{
		internal object target;
		internal float duration, elapsed, delay;
		internal int loops = 1, loopsDone;
		internal bool unscaled, started, killed, inSequence;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;

		public bool IsActive() => !killed;
		public void Kill(bool complete = false)
		{
			if (killed) return;
			if (complete) { Apply(1f); onComplete?.Invoke(); }
			killed = true;
		}

		// Called once when the tween starts, to read the start value.
		internal virtual void Begin() { }
		internal abstract void Apply(float t);

		/// <summary>Advances by dt; returns true once it has finished all its loops.</summary>
		internal bool Advance(float dt)
		{
			if (killed) return true;
			if (target is UnityEngine.Object o && o == null) { killed = true; return true; }
			if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
			if (!started) { started = true; Begin(); }
			elapsed += dt;
			while (duration <= 0 || elapsed >= duration)
			{
				Apply(1f);
				loopsDone++;
				if (loops >= 0 && loopsDone >= loops)
				{
					killed = true;
					onComplete?.Invoke();
					return true;
				}
				elapsed = duration <= 0 ? 0 : elapsed - duration;
				Restart();
				if (duration <= 0) return false;
			}
			Apply(Eased(elapsed / duration));
			return false;
		}

		internal virtual void Restart() { }

		private float Eased(float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				// The Sine and Back eases use the Quad curves here (OutSine, OutBack and Unset
				// fall to the default case below). DOTween follows a sine curve for the Sine eases
				// and goes past the start or end value for the Back eases.
				case Ease.InSine: case Ease.InQuad: case Ease.InBack: return t * t;
				case Ease.InOutSine: case Ease.InOutQuad: case Ease.InOutBack: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				default: return 1 - (1 - t) * (1 - t);
			}
		}
	}

	public class Tweener : Tween
	{
		private readonly Func<Vector3> getter;
		private readonly Action<Vector3> setter;
		private readonly Vector3 end;
		private Vector3 start;

		internal Tweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.end = end;
			this.duration = duration;
			DOTween.Add(this);
		}
		internal override void Begin() => start = getter();
		internal override void Apply(float t) => setter(Vector3.LerpUnclamped(start, end, t));
		internal override void Restart() => setter(start);
	}

	public sealed class Sequence : Tween
	{
		private readonly List<Tween> steps = new List<Tween>();
		private int current;

		internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

		public Sequence Append(Tween t)
		{
			t.inSequence = true;
			steps.Add(t);
			duration += t.duration + t.delay;
			return this;
		}
		/// <summary>
		/// atPosition is ignored and the tween is queued after the other steps. In DOTween, Insert
		/// places it at that time, running alongside the other steps.
		/// </summary>
		public Sequence Insert(float atPosition, Tween t) => Append(t);

		internal override void Apply(float t) { }
		internal override void Restart()
		{
			current = 0;
			foreach (Tween s in steps) { s.killed = false; s.elapsed = 0; s.loopsDone = 0; s.started = false; }
		}

		internal void Run(float dt)
		{
			while (current < steps.Count && steps[current].Advance(dt)) { current++; dt = 0; }
		}
	}

	public static class DOTween
	{
		private static readonly List<Tween> running = new List<Tween>();

		static DOTween()
		{
			Engine.FrameTick += Tick;
			Engine.Resetting += () => running.Clear();
		}

		public static Sequence Sequence() => new Sequence();

		internal static void Add(Tween t) => running.Add(t);

		private static void Tick(float dt, float unscaledDt)
		{
			foreach (Tween t in running.ToArray())
			{
				if (t.inSequence) { running.Remove(t); continue; }
				float step = t.unscaled ? unscaledDt : dt;
				if (t is Sequence s && !s.killed)
				{
					s.Run(step);
				}
				if (t.Advance(step)) running.Remove(t);
			}
		}

		internal static void KillTarget(object target, bool complete)
		{
			foreach (Tween t in running.ToArray())
				if (ReferenceEquals(t.target, target)) t.Kill(complete);
		}

		/// <summary>
		/// This matches only tweens whose target is this very object, and always returns 0. DOTween
		/// also matches ids and returns how many tweens it killed.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false) { KillTarget(targetOrId, complete); return 0; }
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T Play<T>(this T t) where T : Tween => t;
	}

	public static class ShortcutExtensions
	{
		private static Tweener To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) => new Tweener(target, get, set, end, duration);

		public static Tweener DOScale(this Transform t, float endValue, float duration) => DOScale(t, new Vector3(endValue, endValue, endValue), duration);
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
			To(t, () => t.localPosition, v => t.localPosition = v, new Vector3(endValue, t.localPosition.y, t.localPosition.z), duration);
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
			To(t, () => t.localPosition, v => t.localPosition = v, new Vector3(t.localPosition.x, endValue, t.localPosition.z), duration);
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => To(t, () => t.position, v => t.position = v, endValue, duration);
		public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
			To(t, () => t.position, v => t.position = v, new Vector3(endValue, t.position.y, t.position.z), duration);
		/// <summary>
		/// The mode is ignored and the Euler angles are interpolated one component at a time, so a
		/// turn from 350 to 10 degrees goes the long way, back through 180. DOTween's Fast mode
		/// takes the shortest way.
		/// </summary>
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			To(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			To(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
		public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
			To(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration);
		public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
			To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
		public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
			To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, new Vector2(endValue, t.anchoredPosition.y), duration);
		public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
			To(g, () => new Vector3(g.color.a, 0, 0), v => g.color = new Color(g.color.r, g.color.g, g.color.b, v.x), new Vector3(endValue, 0, 0), duration);
		public static Tweener DOText(this Text text, string endValue, float duration)
		{
			return To(text, () => Vector3.zero, v => text.text = endValue.Substring(0, Mathf.Clamp(Mathf.RoundToInt(v.x * endValue.Length), 0, endValue.Length)), Vector3.one, duration);
		}
		public static int DOKill(this Component target, bool complete = false) { DOTween.KillTarget(target, complete); return 0; }
	}
}
