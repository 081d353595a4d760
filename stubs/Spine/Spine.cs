// Stand-in for the Spine runtime (Spine): skeleton data, skins and an animation state whose tracks
// run on the clock, complete, end and raise their Start/Complete/End events as spine-csharp 3.x
// does. Nothing is posed or drawn. The skeleton art is missing, so the data is blank: it has the
// "default" skin and those its asset names, takes any other skin the code names, and every animation
// lasts StandInDuration.
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[0];
        public int Count { get { return Items.Length; } }
        internal void Add(T item) { Items = Items.Concat(new[] { item }).ToArray(); }
    }

    public class Skin
    {
        public string name;
        public Skin(string name) { this.name = name; }
        public string Name { get { return name; } }
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    public class SkeletonData
    {
        public const float StandInDuration = 0.5f;
        public ExposedList<Skin> Skins { get; private set; }
        public SkeletonData(params string[] skins)
        {
            Skins = new ExposedList<Skin>();
            foreach (var name in new[] { "default" }.Concat(skins)) Skins.Add(new Skin(name));
        }

        public Skin FindSkin(string skinName)
        {
            var skin = Skins.Items.FirstOrDefault(s => s.name == skinName);
            if (skin == null) Skins.Add(skin = new Skin(skinName));
            return skin;
        }

        public Animation FindAnimation(string animationName) { return new Animation(animationName, StandInDuration); }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; Skin = data.FindSkin("default"); }
        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }
        public void SetSkin(string skinName) { Skin = Data.FindSkin(skinName); }
    }

    public class TrackEntry
    {
        internal TrackEntry(Animation animation, bool loop) { Animation = animation; Loop = loop; EndTime = animation.Duration; }
        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        public float Time { get; set; }
        public float EndTime { get; set; }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event StartEndDelegate Start, End;
        public event CompleteDelegate Complete;

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        public AnimationState(SkeletonData data) { this.data = data; }

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry(data.FindAnimation(animationName), loop);
            if (tracks[trackIndex] != null && End != null) End(this, trackIndex);
            tracks[trackIndex] = entry;
            if (Start != null) Start(this, trackIndex);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            if (End != null) End(this, trackIndex);
            // A handler that set a new animation keeps it.
            if (tracks[trackIndex] == current) tracks[trackIndex] = null;
        }

        // A looping entry completes at the end of each loop; one that does not loop completes and ends.
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var current = tracks[i];
                if (current == null) continue;
                float last = current.Time, time = last + delta, end = current.EndTime;
                current.Time = time;
                bool completed = current.Loop ? end > 0 && (int)(time / end) > (int)(last / end) : last < end && time >= end;
                if (completed && Complete != null) Complete(this, i, end > 0 ? (int)(time / end) : 1);
                if (!current.Loop && time >= end && tracks[i] == current) ClearTrack(i);
            }
        }
    }
}
