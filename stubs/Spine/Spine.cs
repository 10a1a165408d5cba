// Stand-in for the Spine runtime: SkeletonAnimation plays named animations on tracks by game time; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	/// Animations have no data here: each lasts Duration seconds.
	public class Animation
	{
		public float Duration = 2f;
	}

	public class SkeletonData
	{
		public Animation FindAnimation(string animationName) { return new Animation(); }
	}

	public class Skeleton
	{
		public SkeletonData data = new SkeletonData();
	}

	public class TrackEntry
	{
		public Animation Animation;
		public bool Loop;
		public float Time;
	}

	/// A track that does not loop clears once its animation has played to the end.
	public class AnimationState
	{
		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
		public float TimeScale = 1f;

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			return tracks[trackIndex] = new TrackEntry { Animation = animation, Loop = loop };
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			return tracks.TryGetValue(trackIndex, out entry) ? entry : null;
		}

		public void Update(float delta)
		{
			foreach (KeyValuePair<int, TrackEntry> track in new List<KeyValuePair<int, TrackEntry>>(tracks)) {
				track.Value.Time += delta * TimeScale;
				if (!track.Value.Loop && track.Value.Time >= track.Value.Animation.Duration) tracks.Remove(track.Key);
			}
		}
	}
}

public class SkeletonAnimation : MonoBehaviour
{
	public Spine.Skeleton skeleton = new Spine.Skeleton();
	public Spine.AnimationState state = new Spine.AnimationState();

	void Update() { state.Update(Time.deltaTime); }
}
