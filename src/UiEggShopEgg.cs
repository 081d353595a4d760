/*
 * One egg in the egg shop. The shop binds it to a data index and a cost label, sets its icon and
 * selection state, and receives its clicks through a callback. Selecting an egg swaps in a
 * highlighted icon, lightens and scrolls the star image, and starts a bob tween on the icon.
 * PlayAnimation runs the "EggAnim" clip and calls back once the clip's length has passed, unless
 * SkipAnimation stops it first. Between runs, Update sometimes plays an "EggNormal" idle clip.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;


public class UiEggShopEgg : MonoBehaviour {

    /// <summary>
    /// Index into the shop's data list; -1 until the shop assigns one.
    /// </summary>
    public int idx = -1;
    public delegate void OnClickEgg(UiEggShopEgg egg);
    public delegate void OnEggAnimationEnd(UiEggShopEgg egg);

    Text txtCost;
    Image imgIcon;
    Button btnEggshell;
    RawImage rawStar;
    bool isSelect = false;
    bool animating = false;
    /// <summary>
    /// Pet code set by the shop and passed to EggScene on purchase.
    /// </summary>
    public string DonkuPID = string.Empty;
    private string _donkuName = string.Empty;

    OnClickEgg onClick;

    Animation anim;
    /// <summary>
    /// Pending WaitAnimationEnd coroutine; while it is non-null, PlayAnimation does nothing and
    /// SkipAnimation can stop it.
    /// </summary>
    IEnumerator animationEnd;

    /// <summary>
    /// Idle timer: t counts up to nextAnimTime, which starts at 3 s and is then redrawn each time
    /// it is reached.
    /// </summary>
    float nextAnimTime = 3.0f;
    float t = 0.0f;

    Tweener tw;

    void Awake()
    {
        imgIcon = ShortCut.GetComp<Image>(this.transform, "icon");
        btnEggshell = ShortCut.GetComp<Button>(this.transform, "oneEgg/eggshell");
        rawStar = ShortCut.GetComp<RawImage>(this.transform, "oneEgg/Mask/RawImage");

        // Requires an Animation component that holds the EggAnim and EggNormal clips.
        anim = GetComponent<Animation>();
    }

    // Use this for initialization
    void Start () {

        btnEggshell.onClick.AddListener(delegate () {
            if (onClick != null)
            {
                onClick(this);
            }
        });
	}

    public void SetOnClickEgg(OnClickEgg c)
    {
        onClick = c;
    }

    public void Reset()
    {
        // Plays EggAnim from time 0 at speed -1, then clears the selection, the animating flag and
        // the idle timer.
        anim.Play("EggAnim");
        anim["EggAnim"].time = 0;
        anim["EggAnim"].speed = -1.0f;

        SetSetect(false);

        animating = false;
        t = 0.0f;
    }

    public void SetTextCost(Text t)
    {
        txtCost = t;
    }

    public void ApplyCost(int i)
    {
        if(txtCost != null)
        {
            // Shows 250 as "$ 250"; does nothing until SetTextCost has supplied a label.
            txtCost.text = "$ " + i.ToString();
        }
    }

    public void ApplyIcon(string donkuName)
    {
        _donkuName = donkuName;
        imgIcon.sprite = CCSpriteController.Instance.getSpriteByName(donkuName + "_tennis");
    }

    public void SetSetect(bool b)
    {
        isSelect = b;
        btnEggshell.image.color = b ? Color.white : Color.white;
        // The star image is grey (0.5) unless the egg is selected.
        rawStar.color = b ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1.0f);

        // Selected eggs use the "_tennis_2" sprite variant of the name set by ApplyIcon;
        // unselected eggs use "_tennis".
        string donkuImageName = b ? _donkuName + "_tennis_2" : _donkuName + "_tennis";
        imgIcon.sprite = CCSpriteController.Instance.getSpriteByName(donkuImageName);

        // Selecting starts an endless 2-unit bob every 0.3 s; deselecting rewinds it to its
        // start position and kills it.
        float posy = imgIcon.rectTransform.anchoredPosition.y;
        if (b) {
            tw = imgIcon.rectTransform.DOAnchorPosY(posy + 2, 0.3f).OnComplete(() => {
                imgIcon.rectTransform.anchoredPosition = new Vector2(imgIcon.rectTransform.anchoredPosition.x, posy);
            }).SetLoops(-1);
        } else if (null != tw) {
            // Rewind moves the icon back to where the tween started before the tween is killed.
            tw.Rewind();
            tw.Kill(false);
            tw = null;
        }
    }

    public void SetActive(bool active)
    {
        // Also toggles the cost label, which sits outside this object's hierarchy.
        gameObject.SetActive(active);

        if (txtCost != null)
        {
            txtCost.gameObject.SetActive(active);
        }
    }

    public void PlayAnimation(OnEggAnimationEnd callback = null)
    {
        if (animationEnd == null)
        {
            animating = true;
            anim.Play("EggAnim");
            anim["EggAnim"].speed = 1.0f;

            // Switches to the selected icon for the length of the purchase animation.
            imgIcon.sprite = CCSpriteController.Instance.getSpriteByName(_donkuName + "_tennis_2");
            
            animationEnd = WaitAnimationEnd(callback);
            StartCoroutine(animationEnd);
        }
    }

    public void SkipAnimation()
    {
        if(animationEnd != null)
        {
            animating = false;
            anim.Stop();
            // The callback given to PlayAnimation never fires once the run is skipped.
            StopCoroutine(animationEnd);
            animationEnd = null;
        }
    }


    private IEnumerator WaitAnimationEnd(OnEggAnimationEnd callback)
    {
        yield return new WaitForSeconds(anim["EggAnim"].length);

        // State is cleared before the callback runs, so the callback can start the animation
        // again.
        animationEnd = null;
        animating = false;

        if (callback != null)
            callback(this);
    }

	// Update is called once per frame
	void Update () {
        if (rawStar != null && isSelect)
        {
            // Scrolls the star texture down 0.01 per frame while selected, so its speed follows
            // the frame rate.
            rawStar.uvRect = new Rect(rawStar.uvRect.x, rawStar.uvRect.y - .01f, rawStar.uvRect.width, rawStar.uvRect.height);
        }

        t += UnityEngine.Time.deltaTime;
        // While no purchase animation runs, every 3 to 6 seconds there is a 50% chance of an idle
        // clip: the integer Range(0, 2) returns 0 or 1.
        if(t >= nextAnimTime  && !animating)
        {
            if(UnityEngine.Random.Range(0,2) == 1)
                anim.Play("EggNormal");

            nextAnimTime = UnityEngine.Random.Range(3.0f, 6.0f);
            t = 0.0f;
        }
	}
}
