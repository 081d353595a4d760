// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects): keep what the
// code sets (enabled, focalTransform); draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }
    public class DepthOfField : PostEffectsBase { public Transform focalTransform; }
    public class BloomOptimized : PostEffectsBase { }
}
