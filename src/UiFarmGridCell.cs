/*
 * One cell in the farm item grid. Awake finds its text and image children before GridViewItem's
 * own Awake runs. The owner fills the cell through SetCost, SetTime, SetReward, SetName and
 * SetIcon, which format the values and pick sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiFarmGridCell : GridViewItem {

    Text txtCost;
    Text txtTime;
    Text txtReward;
    Text txtItemName;
    Image icon;
    Image imgCurrency;

    void Awake()
    {
        txtCost = ShortCut.GetComp<Text>(this.transform, "costIcon/TextBg/Text");
        txtTime = ShortCut.GetComp<Text>(this.transform, "clockIcon/TextBg/Text");
        txtReward = ShortCut.GetComp<Text>(this.transform, "rewardIcon/TextBg/Text");
        txtItemName = ShortCut.GetComp<Text>(this.transform, "iconBg/Text");
        icon = ShortCut.GetComp<Image>(this.transform, "iconBg/icon");
        imgCurrency = ShortCut.GetComp<Image>(this.transform, "costIcon");

        base.Awake();
    }

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Only gem and money types change the currency icon; any other type keeps the previous sprite
    /// and only updates the text.
    /// </summary>
    public void SetCost(McDef.ItemType type, int cost)
    {
        // Currency icon
        if (type == McDef.ItemType.kSpecialGems)
        {
            imgCurrency.sprite = CCSpriteController.Instance.getSpriteByName("sp009");
        }
        else if(type == McDef.ItemType.kSpecialMoney)
        {
            imgCurrency.sprite = CCSpriteController.Instance.getSpriteByName("sp002");
        }
        // Text
        txtCost.text = cost.ToString();
    }

    public void SetTime(float time)
    {
        // time goes to TimeSpanAccurate.FromMinute. Only the largest nonzero unit is shown: 150
        // minutes gives "2 H", 45 gives "45 M", and 0.5 gives "30 S".
        TimeSpan ts = TimeSpanAccurate.FromMinute(time);
        string finalString = "0 S";
        
        // Floor of TotalHours counts whole days as hours, so 30 hours shows "30 H".
        double h = Math.Floor(ts.TotalHours);
        if (h > 0)
        {
            finalString = string.Format("{0} H", h);
        }
        else
        {
            int m = ts.Minutes;
            if (m > 0)
            {
                finalString = string.Format("{0} M", m);
            }
            else
            {
                int s = ts.Seconds;
                finalString = string.Format("{0} S", s);
            }
        }

        txtTime.text = finalString;
    }


    public void SetReward(float reward)
    {
        txtReward.text = reward.ToString();
    }

    public void SetName(string s)
    {
        txtItemName.text = s;
    }

    public void SetIcon(string filename)
    {
        Sprite s = CCSpriteController.Instance.getSpriteByName(filename);
        if(s != null)
        {
            // The cell gets its own copy of the sprite; if the lookup returns null, the old icon
            // stays.
            icon.sprite = Sprite.Instantiate(s);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
