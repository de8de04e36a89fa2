// Stand-in for the Spine runtime (spine-csharp and spine-unity), which no registry serves: an
// animation state that remembers what each track plays. No skeleton is drawn; host/ prints the
// track names.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; }
    }

    public class TrackEntry
    {
        public Animation Animation;
        public float TimeScale = 1;
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            // The loop argument is ignored and the entry keeps only the animation, whereas the
            // Spine runtime stores it in the new entry's Loop flag.
            return _tracks[trackIndex] = new TrackEntry { Animation = animation };
        }

        public TrackEntry GetCurrent(int trackIndex) => _tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1;
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
    }

    public class AnimationReferenceAsset : ScriptableObject
    {
        public AnimationReferenceAsset(string name)
        {
            this.name = name;
            Animation = new Spine.Animation(name);
        }

        public Spine.Animation Animation { get; }

        public static implicit operator Spine.Animation(AnimationReferenceAsset asset) => asset ? asset.Animation : null;
    }
}
