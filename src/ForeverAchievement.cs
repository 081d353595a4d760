/*
 * An achievement that CheckAchievement never completes. It carries a game link, an icon link and a
 * bundle name taken from AdditionalDatas, plus an icon texture that callers assign.
 */
using System;
using UnityEngine;

public class ForeverAchievement : BaseAchievement
{
    private  Texture2D gameIcon;
    private string gameLink = string.Empty;
    private string gameIconLink = string.Empty;
    private string bundleName = string.Empty;
    public ForeverAchievement(AcheivementData data):base(data)
    {
        if(_data.AdditionalDatas.ContainsKey("googlelink"))
        {
            gameLink = "https://"+_data.AdditionalDatas["googlelink"];
            // Takes the segment after the first '='; for example, "a=b" gives "b".
            bundleName = _data.AdditionalDatas["googlelink"].Split('=')[1];
            Debug.Log(BundleName);
        }
        if(_data.AdditionalDatas.ContainsKey("iconLink"))
        {
            gameIconLink = "https://" + _data.AdditionalDatas["iconLink"];
        }
    }

    public Texture2D GameIcon { get => gameIcon; set => gameIcon = value; }
    public string GameLink => gameLink;
    public string GameIconLink=>gameIconLink;
    public string BundleName => bundleName;

    public override bool CheckAchievement(params object[] obj)
    {
        return false;
    }

    public override void Reset()
    {
    }

 
} // class
