/*
 * Rotates this object each frame while the game runs. It uses the cross-platform input axes, or
 * copies the rotation from a GyroController added in Awake when ShootMgr has the gyrometer
 * enabled.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace TALNEZO
{
    public class ShootCameraRotate : MonoBehaviour
    {
        GyroController _gyroControl;
        public GyroController gyroControl { get { return _gyroControl; } }

        void Awake()
        {
            _gyroControl = gameObject.AddComponent<GyroController>();
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (ShootMgr.instance.GameRunning)
            {
                if (!ShootMgr.instance.Gyrometer)
                {
                    // Vertical input pitches (negated) and horizontal input yaws. Full deflection
                    // turns 0.85 degrees per frame, so the speed depends on frame rate.
                    transform.Rotate(-CrossPlatformInputManager.GetAxis("Vertical") * 0.85f, CrossPlatformInputManager.GetAxis("Horizontal") * 0.85f, 0);
                    //zero out the roll
                    transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0);
                }
                else
                {
                    // The gyro rotation replaces the local rotation outright each frame, ignoring
                    // earlier stick input.
                    transform.localRotation = _gyroControl.Rotation;
                }
            }

        }

    }
}
