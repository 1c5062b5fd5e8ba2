// Stand-in for the Spine runtime (not rebuilt): a skeleton records the animation it is set to
// play and fires the completion events when the animation's time is up; nothing is drawn.
using UnityEngine;

namespace Spine
{
	public delegate void TrackEntryDelegate(TrackEntry trackEntry);

	public class TrackEntry
	{
		public string AnimationName { get; internal set; }
		public bool Loop { get; internal set; }
		internal float time;
		public event TrackEntryDelegate Complete;
		internal void FireComplete() => Complete?.Invoke(this);
	}

	public class AnimationState
	{
		/// <summary>Every animation of the stand-in lasts this many seconds.</summary>
		internal const float AnimationLength = 1f;
		private TrackEntry current;
		public event TrackEntryDelegate Complete;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			current = new TrackEntry { AnimationName = animationName, Loop = loop };
			return current;
		}

		internal void Update(float dt)
		{
			if (current == null) return;
			current.time += dt;
			if (current.time < AnimationLength) return;
			TrackEntry entry = current;
			entry.time = 0;
			if (!entry.Loop) current = null;
			entry.FireComplete();
			Complete?.Invoke(entry);
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
	{
		public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
		public float timeScale = 1f;

		void Update() => AnimationState.Update(Time.deltaTime * timeScale);
	}
}
