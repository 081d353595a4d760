// Stand-in for Rain Maker (DigitalRuby.RainMaker.RainScript): keeps the intensity the code sets; draws no rain.
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    public class RainScript : MonoBehaviour
    {
        [Range(0f, 1f)] public float RainIntensity;
    }
}
