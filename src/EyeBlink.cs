/*
 * Blinks an eye by switching one slot of a SimplePixelOffsetMapper between an open cell and
 * closeEyeIndex. Eyes stay open for a random minBlinkTime to maxBlinkTime and shut for
 * blinkDuration. Before each switch the current cell is read, and if it is set and not the closed
 * cell it becomes the open cell, so an expression set elsewhere returns after the blink. Start
 * marks the eye closed with no time left, so the first Update opens it.
 */
using UnityEngine;

public class EyeBlink : MonoBehaviour
{
    [SerializeField]
    private SimplePixelOffsetMapper pxOffsetMapper;

    [SerializeField]
    private int eyeCompnentMapped;

    [SerializeField]
    private int openEyeIndex;

    [SerializeField]
    private int closeEyeIndex;

    [SerializeField]
    private float minBlinkTime;

    [SerializeField]
    private float maxBlinkTime;

    [SerializeField]
    private float blinkDuration;

    [System.NonSerialized]
    private float blinkTimeLeft;

    [System.NonSerialized]
    private bool isEyeClosed;


    private void Start()
    {
        isEyeClosed = true;
        blinkTimeLeft = 0;
    }

    private void Update()
    {
        if (blinkTimeLeft > 0)
        {
            blinkTimeLeft -= Time.deltaTime;
            return;
        }

        if (isEyeClosed)
        {
            // Adding rather than assigning keeps the frame overshoot, so timing does not drift.
            blinkTimeLeft += Random.Range(minBlinkTime, maxBlinkTime);

            int prevOffset = pxOffsetMapper[eyeCompnentMapped];
            if (prevOffset >= 0 && prevOffset != closeEyeIndex)
            {
                openEyeIndex = prevOffset;
            }

            pxOffsetMapper.SetPixelOffset(eyeCompnentMapped, openEyeIndex);
        }
        else
        {
            blinkTimeLeft += blinkDuration;

            int prevOffset = pxOffsetMapper[eyeCompnentMapped];
            if (prevOffset >= 0 && prevOffset != closeEyeIndex)
            {
                openEyeIndex = prevOffset;
            }

            pxOffsetMapper.SetPixelOffset(eyeCompnentMapped, closeEyeIndex);
        }

        isEyeClosed = !isEyeClosed;
    }
}
