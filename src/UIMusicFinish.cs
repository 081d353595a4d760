using UnityEngine;
using UnityEngine.UI;

// The music game's result panel: the song's name and the stars earned, lit from the left.
public class UIMusicFinish : MonoBehaviour
{
    public void SetSongName(string name)
    {
        ShortCut.GetComp<Text>(transform, "txtSongName").text = name;
    }

    public void SetStar(int count)
    {
        for (int i = 0; i < 3; i++)
        {
            Image star = ShortCut.GetComp<Image>(transform, i == 0 ? "Stars/Image" : "Stars/Image (" + i + ")");
            star.color = i < count ? Color.white : Color.black;
        }
    }
}
