/*
 * Plays a full-screen video named in the scene data, then replaces itself with the next scene
 * named there.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


public class DonkuTrailerScene : FENSALIXScene
{
    private string nextScene = string.Empty;

    void Start () {
	
	}
	
	void Update () {
	
	}

    public override void onSceneLoaded(System.Collections.Generic.Dictionary<string, object> data)
    {
        if (data != null)
        {
            if (data.ContainsKey("videoName"))
            {
                string videoName = (string)data["videoName"];
                PlayVideo(videoName);
            }
            if (data.ContainsKey("nextScene"))
            {
                nextScene = (string)data["nextScene"];
            }
        }
    }

    void PlayVideo(string videoPath)
    {
        StartCoroutine(PlayVideoCoroutine(videoPath));
    }

    IEnumerator PlayVideoCoroutine(string videoPath)
    {
        // StartCoroutine runs this only up to the first yield inside onSceneLoaded, so nextScene
        // is assigned afterward but before the 2-second wait ends and the scene is replaced;
        // without a nextScene key the empty default is passed.
        Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);

        yield return new WaitForSeconds(2.0f);

        ThreadHelper.RunInUnityThread(delegate
        {
            SceneManager.Instance.replaceScene(nextScene);
        });
    }
}
