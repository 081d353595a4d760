// Stand-in for the Spine Unity runtime (Spine.Unity): SkeletonDataAsset and SkeletonAnimation, which
// runs its AnimationState on Time.deltaTime; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    // The skeleton file is missing: the asset's data names the skins it holds after "default" ("skins").
    public class SkeletonDataAsset : ScriptableObject
    {
        [SerializeField] string[] skins = new string[0];
        SkeletonData skeletonData;
        public void Reset() { skeletonData = null; }
        public SkeletonData GetSkeletonData(bool quiet) { return skeletonData ?? (skeletonData = new SkeletonData(skins)); }
    }

    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public bool loop;
        public float timeScale = 1f;
        [System.NonSerialized] public Skeleton skeleton;
        [System.NonSerialized] public AnimationState state;
        [System.NonSerialized] public bool valid;
        [SerializeField] string _animationName;

        public string AnimationName
        {
            get
            {
                var entry = valid ? state.GetCurrent(0) : null;
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value) return;
                _animationName = value;
                if (!valid) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public void Awake() { Initialize(false); }

        // A new skeleton and a new AnimationState, as Spine makes them: handlers on the old state are dropped.
        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            valid = false;
            if (skeletonDataAsset == null) return;
            var data = skeletonDataAsset.GetSkeletonData(false);
            skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
            state = new AnimationState(data);
            valid = true;
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        void Update()
        {
            if (valid) state.Update(Time.deltaTime * timeScale);
        }
    }
}
