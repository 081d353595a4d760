/*
 * Drives chosen axes of a transform's local position, rotation and scale from animation curves,
 * all evaluated at one shared input, Value. Each curve has a flag that turns its axis on; the
 * flags are set by the constructor for every curve passed in, or in the inspector. Setting Value
 * or Target reapplies the curves through UpdateValue. The results are also cached in Position,
 * EulerAngle and Scale, so the element can be read without a target.
 */
using System;

using UnityEngine;

[Serializable]
public class ScaleElement
{
    [SerializeField]
    private Transform target;

    [SerializeField]
    private bool modPosX, modPosY, modPosZ;
    
    [SerializeField]
    private AnimationCurve positionX, positionY, positionZ;

    [SerializeField]
    private bool modRotX, modRotY, modRotZ;
    
    [SerializeField]
    private AnimationCurve rotationX, rotationY, rotationZ;

    [SerializeField]
    private bool modSclX, modSclY, modSclZ;
    
    [SerializeField]
    private AnimationCurve scaleX, scaleY, scaleZ;

    [NonSerialized]
    private Vector3 currentPosition = Vector3.zero;

    public ScaleElement(
        Transform target = null,
        AnimationCurve positionX = null,
        AnimationCurve positionY = null,
        AnimationCurve positionZ = null,
        AnimationCurve rotationX = null,
        AnimationCurve rotationY = null,
        AnimationCurve rotationZ = null,
        AnimationCurve scaleX = null,
        AnimationCurve scaleY = null,
        AnimationCurve scaleZ = null)
    {
        this.target = target;

        // A non-null curve switches its axis on; a null curve leaves that axis untouched.
        if (positionX != null)
        {
            this.modPosX = true;
            this.positionX = positionX;
        }
        if (positionY != null)
        {
            this.modPosY = true;
            this.positionY = positionY;
        }
        if (positionZ != null)
        {
            this.modPosZ = true;
            this.positionZ = positionZ;
        }

        if (rotationX != null)
        {
            this.modRotX = true;
            this.rotationX = rotationX;
        }
        if (rotationY != null)
        {
            this.modRotY = true;
            this.rotationY = rotationY;
        }
        if (rotationZ != null)
        {
            this.modRotZ = true;
            this.rotationZ = rotationZ;
        }

        if (scaleX != null)
        {
            this.modSclX = true;
            this.scaleX = scaleX;
        }
        if (scaleY != null)
        {
            this.modSclY = true;
            this.scaleY = scaleY;
        }
        if (scaleZ != null)
        {
            this.modSclZ = true;
            this.scaleZ = scaleZ;
        }

        // Applies the curves at once at value 0 and caches the results.
        UpdateValue();
    }

    public Transform Target
    {
        get => target;
        set
        {
            // Same target, so there is nothing to reapply.
            if (target == value)
            {
                return;
            }
            target = value;
            UpdateValue();
        }
    }

    public Vector3 Position => currentPosition;

    [NonSerialized]
    private Vector3 currentEuler = Vector3.zero;

    public Vector3 EulerAngle => currentEuler;

    public Quaternion Rotation => Quaternion.Euler(currentEuler);
    
    [NonSerialized]
    private Vector3 currentScale = Vector3.one;

    public Vector3 Scale => currentScale;

    [NonSerialized]
    private float value;
    public float Value
    {
        get => value;
        set
        {
            // An unchanged input skips evaluating the curves and writing the transform.
            if (this.value == value)
                return;
            this.value = value;
            UpdateValue();
        }
    }

    public void UpdateValue()
    {
        // Each group is skipped unless one of its axes is on, so the target's other properties are
        // never written.
        if (modPosX || modPosY || modPosZ)
        {
            // Starts from the target's current values so that axes which are off keep them.
            // Without a target, the last cached values are used instead.
            if (target)
                currentPosition = target.localPosition;

            // For example, with only modPosY on and positionY giving 2 at the current value,
            // localPosition.y becomes 2 while x and z stay as they were.
            if (modPosX)
                currentPosition.x = positionX.Evaluate(value);
            if (modPosY)
                currentPosition.y = positionY.Evaluate(value);
            if (modPosZ)
                currentPosition.z = positionZ.Evaluate(value);

            if (target)
                target.localPosition = currentPosition;
        }

        if (modRotX || modRotY || modRotZ)
        {
            // Euler angles are read back from the target, so axes that are off keep the target's
            // current angles as Unity reports them.
            if (target)
                currentEuler = target.localEulerAngles;

            if (modRotX)
                currentEuler.x = rotationX.Evaluate(value);
            if (modRotY)
                currentEuler.y = rotationY.Evaluate(value);
            if (modRotZ)
                currentEuler.z = rotationZ.Evaluate(value);

            if (target)
                target.localEulerAngles = currentEuler;
        }

        if (modSclX || modSclY || modSclZ)
        {
            if (target)
                currentScale = target.localScale;

            if (modSclX)
                currentScale.x = scaleX.Evaluate(value);
            if (modSclY)
                currentScale.y = scaleY.Evaluate(value);
            if (modSclZ)
                currentScale.z = scaleZ.Evaluate(value);

            if (target)
                target.localScale = currentScale;
        }
    }
}
