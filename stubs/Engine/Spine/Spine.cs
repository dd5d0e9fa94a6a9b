// Stand-in for the Spine runtime (Spine): data-less skeletons; any animation runs a fixed short time and fires an event named after itself; nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public const float FixedDuration = 0.5f;

        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class Skin
    {
        public string name;

        public Skin(string name)
        {
            this.name = name;
        }
    }

    // Only the default skin; any animation name.
    public class SkeletonData
    {
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private readonly Skin defaultSkin = new Skin("default");

        /// <summary>
        /// Spine returns null for a name the skeleton data does not hold, and SetAnimation then
        /// throws; here every name yields an animation, made on first request and reused after.
        /// </summary>
        public Animation FindAnimation(string animationName)
        {
            if (!this.animations.TryGetValue(animationName, out Animation animation))
            {
                animation = new Animation(animationName, Animation.FixedDuration);
                this.animations[animationName] = animation;
            }
            return animation;
        }

        /// <summary>
        /// Any name but "default" gives null here, even one that real skeleton data would hold as a
        /// skin.
        /// </summary>
        public Skin FindSkin(string skinName)
        {
            return skinName == this.defaultSkin.name ? this.defaultSkin : null;
        }
    }

    public class Skeleton
    {
        public SkeletonData data;
        public bool flipX;

        public Skeleton(SkeletonData data)
        {
            this.data = data;
        }
    }

    public class EventData
    {
        public string name;

        public EventData(string name)
        {
            this.name = name;
        }
    }

    public class Event
    {
        public EventData Data { get; private set; }

        public Event(EventData data)
        {
            this.Data = data;
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        internal bool loop;
        internal float delay;
        internal float time;
        internal TrackEntry next;

        internal TrackEntry(Animation animation, bool loop, float delay)
        {
            this.animation = animation;
            this.loop = loop;
            this.delay = delay;
        }
    }

    // Every animation lasts Animation.FixedDuration and fires one event named after itself at the end of each pass.
    public class AnimationState
    {
        public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);

        public event EventDelegate Event;

        private readonly SkeletonData data;
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(this.data.FindAnimation(animationName), loop, 0f);
            this.tracks[trackIndex] = entry;
            return entry;
        }

        // Queues the animation to start delay seconds after the start of the last one queued on the track
        // (a delay <= 0 counts from the end of that one); on an empty track it starts now.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(this.data.FindAnimation(animationName), loop, delay);
            if (!this.tracks.TryGetValue(trackIndex, out TrackEntry last))
            {
                this.tracks[trackIndex] = entry;
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            // Spine also subtracts the mix time between the two animations from such a delay;
            // there is no mixing here, so the next entry starts exactly at the end of the last one
            // plus delay.
            if (delay <= 0f)
            {
                entry.delay = last.animation.duration + delay;
            }
            last.next = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return this.tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;
        }

        public void Update(float delta)
        {
            foreach (int trackIndex in new List<int>(this.tracks.Keys))
            {
                TrackEntry entry = this.tracks[trackIndex];
                float duration = entry.animation.duration;
                float before = entry.time;
                entry.time += delta;
                int passes = entry.loop ? (int)(entry.time / duration) - (int)(before / duration) : (before < duration && entry.time >= duration ? 1 : 0);
                // Events fire here, in Update itself; in Spine they come only from keys in the
                // animation and are raised while the state is applied to the skeleton.
                for (int i = 0; i < passes && this.Event != null; i++)
                {
                    this.Event(this, trackIndex, new Spine.Event(new EventData(entry.animation.name)));
                }
                if (entry.next != null && entry.time >= entry.next.delay && GetCurrent(trackIndex) == entry)
                {
                    entry.next.time = entry.time - entry.next.delay;
                    this.tracks[trackIndex] = entry.next;
                }
            }
        }
    }
}
