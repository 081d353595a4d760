/*
 * Fills a player ranking row. InitComponents finds the same child paths that
 * UIminiRankingItemCommon uses, and the setters write order, name, score and a texture into them.
 * Unlike that class, it picks no rank sprites or skins, and SetFbIcon(string) has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIminiRankingPlayer : MonoBehaviour
{
    private Image _imgBg;

    private Image _imgOrder;
    private Image _imgPattern;

    private Image _imgFbIcon;
    private Image _imgScoreIcon;
    private Image _imgTennisLine;

    private Text _txtOrder;
    private Text _txtName;
    private Text _txtScore;



    // Use this for initialization
    void Start()
    {
        InitComponents();
    }

    private void InitComponents()
    {
        _imgBg = GetComponent<Image>();

        _imgOrder = ShortCut.GetComp<Image>(transform, "imgOrder");
        _imgPattern = ShortCut.GetComp<Image>(transform, "Paper/Pattern");
        _imgFbIcon = ShortCut.GetComp<Image>(transform, "Paper/Icon");
        _imgScoreIcon = ShortCut.GetComp<Image>(transform, "Paper/ScoreIcon");
        _imgTennisLine = ShortCut.GetComp<Image>(transform, "Paper/tennisLine");
        _txtOrder = ShortCut.GetComp<Text>(transform, "imgOrder/Text");
        _txtName = ShortCut.GetComp<Text>(transform, "Paper/txtName");
        _txtScore = ShortCut.GetComp<Text>(transform, "Paper/ScoreIcon/Text");
    }

    /// <summary>
    /// Repeats the lookups so the fields are ready even if InitView runs before Start; the
    /// rank-type branches only log for an unknown type.
    /// </summary>
    public void InitView()
    {
        InitComponents();
        if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.MUSIC)
        {
        }
        else if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.TENNIS)
        {
        }
        else
        {
            Debug.LogError("UIminiRankingMgr rankType is " + UIminiRankingMgr.instance.rankType);
        }
    }


    public void SetPlayerName(string s)
    {
        _txtName.text = s;
    }

    public void SetOrder(int order)
    {
        // Shows the number as it is, so a rank of 0 or below is not replaced by "----".
        _txtOrder.text = order.ToString();
    }

    public void SetScore(int score)
    {
        _txtScore.text = score.ToString();
    }

    public void SetFbIcon(Texture2D tex)
    {
        // Only the sprite changes; the image colour is left as it is.
        _imgFbIcon.sprite = Utils.TextureToSprite(tex);
    }

    public void SetFbIcon(string FBID)
    {
    }
}
