using UnityEngine;

// The studio framework's component on the boot object.
public class FensalixLibs : MonoBehaviour
{
    FensalixScreenCaptureHandler screenCaptureHandler;

    public FensalixScreenCaptureHandler FensalixScreenCaptureHandler
    {
        get { return screenCaptureHandler ?? (screenCaptureHandler = new FensalixScreenCaptureHandler(this)); }
    }
}
