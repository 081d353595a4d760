using UnityEngine;

namespace TALNEZO
{
    /// <summary>
    /// Uses the ShootDefender behaviour as is, with no overrides.
    /// </summary>
    public class ShootFighter : ShootDefender
    {
        // Use this for initialization
        void Start()
        {

        }
    }
}
