/*
 * Shows a device camera feed on this object's renderer, scaled so it covers the screen at depth
 * PLANE_Z and rotated to suit the screen orientation. Start looks up the main camera, records the
 * orientation once and opens the front camera. changeCamera swaps the WebCamTexture and sets a
 * pending flag. LateUpdate waits for the first delivered frame before it sizes and rotates the
 * plane, because the real texture size is only known then.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class WebCameraController : MonoBehaviour
{
    /// <summary>
    /// World distance from the camera at which the screen corners are mapped to get the visible
    /// width and height.
    /// </summary>
    const float PLANE_Z = 10.4f;

    private WebCamTexture _webCamera;

    private bool _isWebCamFront;

    private bool _planeInitPending;

    ScreenOrientation orientation;
    float _curScrHeight;
    float _screenWidth;
    float _screenHeight;
    float _planeWidth;
    float _planeHeight;
    Camera _mainCam;

    void Start()
    {
        _mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();

        // Read only here, so later rotations of the screen don't change the plane's layout.
        orientation = Screen.orientation;
        _curScrHeight = Screen.height;

        // Returns false when no front-facing device exists; in that case no feed starts.
        changeCamera(true);

        Debug.Log(orientation);
    }

    void initCameraPlane()
    {
        updateScale(_isWebCamFront);
        updateOrientation(_isWebCamFront);
    }

    public bool changeCamera(bool isFront)
    {
        WebCamDevice[] devices = WebCamTexture.devices;

        String deviceName = String.Empty;
        // Takes the first device whose facing matches; with none, the current camera is left
        // running.
        for (int cameraIndex = 0; cameraIndex < devices.Length; ++cameraIndex)
        {
            if (devices[cameraIndex].isFrontFacing == isFront)
            {
                deviceName = devices[cameraIndex].name;
                break;
            }
        }

        if (deviceName.Length == 0)
            return false;

        if (_webCamera != null)
            _webCamera.Stop();

        // Screen size is only a requested resolution, and the device may deliver another one.
        _webCamera = new WebCamTexture(deviceName, Screen.width, Screen.height);
        GetComponent<Renderer>().material.mainTexture = _webCamera;
        _webCamera.Play();

        _isWebCamFront = isFront;

        // The real texture size is known only after the first frame arrives; see LateUpdate.
        _planeInitPending = true;

        return true;
    }

    public void pause()
    {
        if (_webCamera != null)
            _webCamera.Pause();
    }

    public void resume()
    {
        if (_webCamera != null)
            _webCamera.Play();
    }

    void LateUpdate()
    {
        if (_planeInitPending && _webCamera != null && _webCamera.didUpdateThisFrame)
        {
            _planeInitPending = false;
            initCameraPlane();
        }
    }


    void OnDestroy()
    {
        if (_webCamera != null)
            _webCamera.Stop();
    }

    /// <summary>
    /// Fits the plane so it covers the screen and crops the overflow. Example: a world screen of
    /// 10x5 (aspect 2) with a 640x480 feed (1.33) gives width 10 and height 10/640*480 = 7.5. A
    /// 5x10 screen gives height 10 and width 10/480*640 ≈ 13.3. A negative x scale mirrors the
    /// front camera. Orientations not listed leave the scale unchanged.
    /// </summary>
    void updateScale(bool isFront)
    {
        Vector3 topRight = _mainCam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, PLANE_Z));
        Vector3 bottomLeft = _mainCam.ScreenToWorldPoint(new Vector3(0, 0, PLANE_Z));
        _screenWidth = topRight.x - bottomLeft.x;
        _screenHeight = topRight.y - bottomLeft.y;

        switch (orientation)
        {            
            case ScreenOrientation.LandscapeLeft:                
            case ScreenOrientation.LandscapeRight:
                // Multiplying by 1f avoids integer division of the texture's pixel sizes.
                if ((_screenWidth / _screenHeight) > ((_webCamera.width * 1f) / _webCamera.height))
                {
                    _planeWidth = _screenWidth;
                    _planeHeight = (_screenWidth / _webCamera.width) * _webCamera.height;
                }
                else
                {
                    _planeWidth = (_screenHeight / _webCamera.height) * _webCamera.width;
                    _planeHeight = _screenHeight;
                }

                // The plane is scaled on x and z, with its height on local z and a y scale of 1.
                transform.localScale = new Vector3((isFront ? -1 : 1) * _planeWidth, 1, _planeHeight);
                break;

            case ScreenOrientation.Portrait:
            case ScreenOrientation.PortraitUpsideDown:
                if ((_screenWidth / _screenHeight) > ((_webCamera.width * 1f) / _webCamera.height))
                {
                    _planeWidth = _screenWidth;
                    _planeHeight = (_screenWidth / _webCamera.width) * _webCamera.height;
                }
                else
                {
                    _planeWidth = (_screenHeight / _webCamera.height) * _webCamera.width;
                    _planeHeight = _screenHeight;
                }

                transform.localScale = new Vector3((isFront ? -1 : 1) * _planeWidth, 1, _planeHeight);
                break;

        }        
    }

    /// <summary>
    /// LookRotation points the plane's local z, its image height, along the given direction, with
    /// local y set toward world back, turning the image for each orientation. Orientations not
    /// listed keep the current rotation.
    /// </summary>
    void updateOrientation(bool isFront)
    {
        switch (orientation)
        {
            case ScreenOrientation.LandscapeLeft:
                transform.rotation = (Quaternion.LookRotation(Vector3.left, Vector3.back));
                break;

            case ScreenOrientation.LandscapeRight:
                transform.rotation = (Quaternion.LookRotation(Vector3.right, Vector3.back));
                break;

            case ScreenOrientation.Portrait:
                transform.rotation = (Quaternion.LookRotation(Vector3.down, Vector3.back));
                break;

            case ScreenOrientation.PortraitUpsideDown:
                transform.rotation = (Quaternion.LookRotation(Vector3.up, Vector3.back));
                break;
        }
    }
}
