using System;
using System.Collections;
using System.IO;
using UnityEngine;

// Screen captures: at the end of the frame the screen is saved as a PNG under the data folder
// (screenCapture/<fileName>), and the callback gets the file's path and the image.
public class FensalixScreenCaptureHandler
{
    readonly MonoBehaviour owner;

    public FensalixScreenCaptureHandler(MonoBehaviour owner)
    {
        this.owner = owner;
    }

    public void screenCapture(string fileName, Action<string, Texture2D> callback)
    {
        owner.StartCoroutine(Capture(fileName, callback));
    }

    IEnumerator Capture(string fileName, Action<string, Texture2D> callback)
    {
        yield return new WaitForEndOfFrame();
        var texture = new Texture2D(Screen.width, Screen.height);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        string path = FileUtils.Instance.getInternalPath() + "screenCapture/" + fileName;
        File.WriteAllBytes(path, texture.EncodeToPNG());
        callback(path, texture);
    }
}
