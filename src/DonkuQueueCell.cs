/*
 * Drives one slot of a Donku queue panel. The slot shows either an Empty button, which reports its
 * slot index to the owning DonkuQueueHUD, or a content view with a name, an icon, a countdown
 * clock and up to six buff badges. Awake looks up every child widget by path and hides all the
 * badges. The owner calls SetIdx and SetParentHUD, then fills the slot through SetDonkuName,
 * SetDonkuIcon, SetMcBuff and SetTime. SetTime stores the remaining time and the current
 * DateTimeScaler reading, and Update subtracts the elapsed scaler time each frame, so the clock
 * counts down without further calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class DonkuQueueCell : MonoBehaviour {

    /// <summary>
    /// Values 0 to 5 index the parallel arrays below and match the child badges content/mcBuff/0 to
    /// content/mcBuff/5; Total (6) serves only as the array length.
    /// </summary>
    private enum ItemType {
        XP,
        Leadership,
        Sociability,
        Kindness,
        Creativity,
        Endurance,
        Total
    }

    /// <summary>
    /// Sprite name for each badge in ItemType order: entry i goes on the icon of badge i.
    /// </summary>
    string[] filename = { "sp008", "sp004", "sp005", "sp006", "sp003", "sp007" };
    RectTransform[] rectBuff = new RectTransform[(int)ItemType.Total];
    Image[] icons = new Image[(int)ItemType.Total];
    Text[] counts = new Text[(int)ItemType.Total];

    // Use this for initialization
    void Awake() {
        for (int i = 0; i < (int)ItemType.Total; ++i) {
            rectBuff[i] = ShortCut.GetComp<RectTransform>(transform, "content/mcBuff/" + i.ToString());
            icons[i] = ShortCut.GetComp<Image>(transform, "content/mcBuff/" + i.ToString() + "/icon");
            counts[i] = ShortCut.GetComp<Text>(transform, "content/mcBuff/" + i.ToString() + "/Text");
			// Because this runs in Awake, CCSpriteController.Instance must already exist when the
			// cell wakes.
			icons[i].sprite = CCSpriteController.Instance.getSpriteByName(filename[i]);
            rectBuff[i].gameObject.SetActive(false);
        }

        txtTime = ShortCut.GetComp<Text>(transform, "content/clock/Text");
        txtDonkuName = ShortCut.GetComp<Text>(transform, "content/iconBg/Text");
        imgDonkuIcon = ShortCut.GetComp<Image>(transform, "content/iconBg/icon");
        empty = ShortCut.GetComp<Button>(transform, "Empty");
        content = ShortCut.GetComp<RectTransform>(transform, "content");
        canGroup = GetComponent<CanvasGroup>();
    }

    void Start() {
        // Clicks are ignored until a parent HUD is set; the index reported is the last value given
        // to SetIdx, or 0 if SetIdx was never called.
        empty.onClick.AddListener(delegate {
            if (_parent != null)
                _parent.OnClickAddButton(_idx);
        });
    }

    public void SetIdx(int i) {
        _idx = i;
    }

    public void SetParentHUD(DonkuQueueHUD hud) {
        _parent = hud;
    }

    /// <summary>
    /// Only the true branch restores full alpha and interaction, so SetActive(true) is what undoes
    /// Hide; false just swaps the Empty button in for the content.
    /// </summary>
    public void SetActive(bool active) {
        empty.gameObject.SetActive(!active);
        content.gameObject.SetActive(active);

        if (active) {
            canGroup.alpha = 1.0f;
            canGroup.interactable = true;
        }
    }

    /// <summary>
    /// Dims the slot and blocks input, but leaves the Empty button's visibility as it was.
    /// </summary>
    public void Hide() {
        canGroup.alpha = 0.5f;
        canGroup.interactable = false;
        content.gameObject.SetActive(false);
    }

    public void SetTime(System.TimeSpan timeSpan) {
        // Zero or negative spans change nothing, so once the countdown runs out the label keeps
        // its last positive reading.
        if (timeSpan.TotalSeconds > 0) {
            cachedTimeLeft = timeSpan;
            cachedTime = DateTimeScaler.dateTime;
            // Formats the Hours component, which leaves out whole days: 1 day 2 h 3 min 4 s shows
            // as 02:03:04.
            txtTime.text = string.Format("{0:00}:{1:00}:{2:00}",
                timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        };
    }

    //detail

    public void SetDonkuName(string s) {
        txtDonkuName.text = s;
    }

    public void SetDonkuIcon(int pid) {
        string name = StaticDataManager.Instance.getPetModelTexture(pid).PrefabName;
        imgDonkuIcon.sprite = CCSpriteController.Instance.getSpriteByName(name + "_tennis");
     }

    public void SetMcBuff(McBuff buff) {
        // Each badge is shown when its min or max is above zero, and it displays min to three
        // digits: min 5 shows "+005", and min 0 with max 3 shows "+000".
        if (buff.Creativity.min > 0 || buff.Creativity.max > 0) ActiveBuff(ItemType.Creativity, true, buff.Creativity.min);
        else ActiveBuff(ItemType.Creativity, false, 0);

        if (buff.Endurance.min > 0 || buff.Endurance.max > 0) ActiveBuff(ItemType.Endurance, true, buff.Endurance.min);
        else ActiveBuff(ItemType.Endurance, false, 0);

        if (buff.Kindness.min > 0 || buff.Kindness.max > 0) ActiveBuff(ItemType.Kindness, true, buff.Kindness.min);
        else ActiveBuff(ItemType.Kindness, false, 0);

        if (buff.Leadership.min > 0 || buff.Leadership.max > 0) ActiveBuff(ItemType.Leadership, true, buff.Leadership.min);
        else ActiveBuff(ItemType.Leadership, false, 0);

        if (buff.Sociability.min > 0 || buff.Sociability.max > 0) ActiveBuff(ItemType.Sociability, true, buff.Sociability.min);
        else ActiveBuff(ItemType.Sociability, false, 0);

        if (buff.Xp.min > 0 || buff.Xp.max > 0) ActiveBuff(ItemType.XP, true, buff.Xp.min);
        else ActiveBuff(ItemType.XP, false, 0);
    }

    bool ActiveBuff(ItemType type, bool active, float c) {
        if (active) counts[(int)type].text = string.Format("+{0:000}", c);
        rectBuff[(int)type].gameObject.SetActive(active);

        return true;
    }

    void Update() {
        System.DateTime curTime = DateTimeScaler.dateTime;
        // Before SetTime is first called, cachedTime still holds its default value, so the span
        // turns hugely negative and SetTime leaves the label alone.
        cachedTimeLeft -= (curTime - cachedTime);
        SetTime(cachedTimeLeft);
        cachedTime = curTime;
    }

    Text txtTime;
    Text txtDonkuName;
    Image imgDonkuIcon;
    System.TimeSpan cachedTimeLeft;
    System.DateTime cachedTime;
    Button empty;
    RectTransform content;
    DonkuQueueHUD _parent;
    int _idx;
    CanvasGroup canGroup;
}
