/*
 * Shows the castle gate text together with one of the player's active pets, and the arrow buttons
 * cycle through those pets. Awake binds the widgets and wires the buttons. Start fills the
 * localized texts and selects the first pet. setSelectedCurrentPet turns a position in
 * ActivePetList into a pet ID and passes that pet to setPet, which fills the portrait, name, level
 * and individuality chart. currentIdx is the position that both arrow handlers change.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CastleGateOpenHUD : HUD
{
    Text txtTitle;
    Button btnClose;
    Text txtContent;

    Button btnLeft;
    Button btnRight;

    Image imgChar;
    Text txtCharName;
    Text txtCharLv;

    UiDonkuProfileIndiv individuality;

    Button btnGo;
    Text txtGo;

    /// <summary>
    /// This is the position within ActivePetList of the pet on display. The arrow handlers wrap it,
    /// and setSelectedCurrentPet stores it back only when it finds a pet at that position.
    /// </summary>
    int currentIdx = 0;

    public override void Awake()
    {
        base.Awake();
        btnGo = GetComp<Button>("Bg/Container/Go");
        txtTitle = GetComp<Text>("Bg/Container/Title");
        txtContent = GetComp<Text>("Bg/Container/Content/Top/Text");
        btnClose = GetComp<Button>("Bg/Container/BtnClose");
        btnLeft = GetComp<Button>("Bg/Container/Content/Middle/BtnLeft");
        btnRight = GetComp<Button>("Bg/Container/Content/Middle/BtnRight");
        btnGo = GetComp<Button>("Bg/Container/BtnGo");
        txtGo = GetComp<Text>("Bg/Container/BtnGo/Text");

        imgChar = GetComp<Image>("Bg/Container/Content/Middle/CharAttr/Left/CharIcon");
        txtCharName = GetComp<Text>("Bg/Container/Content/Middle/CharAttr/Left/TxtName");
        txtCharLv = GetComp<Text>("Bg/Container/Content/Middle/CharAttr/Left/TxtLv");
        individuality = GetComp<UiDonkuProfileIndiv>("Bg/Container/Content/Middle/CharAttr/Right");

        // Turning off the Button component stops it from reacting to clicks, so the listener added
        // next never runs while the button stays off.
        btnGo.enabled = false;
        btnGo.onClick.AddListener(delegate {
        });

        btnClose.onClick.AddListener(delegate {
            dismiss();
        });

        btnLeft.onClick.AddListener(delegate {
            var petCount = PlayerDataManager.Instance.PlayerData.ActivePetList.Count();
            currentIdx--;
            // Wraps from the first pet to the last: with 3 pets, index 0 becomes -1 and then 2.
            currentIdx = currentIdx < 0 ? petCount - 1 : currentIdx;
            setSelectedCurrentPet(currentIdx);
        });

        btnRight.onClick.AddListener(delegate {
            var petCount = PlayerDataManager.Instance.PlayerData.ActivePetList.Count();
            currentIdx++;
            // Wraps from the last pet to the first: with 3 pets, index 2 becomes 3 and then 0.
            currentIdx = currentIdx >= petCount ? 0 : currentIdx;
            setSelectedCurrentPet(currentIdx);
        });
    }

    public override void Start()
    {
        base.Start();

        txtGo.text = LanguageMgr.getText("common/gate/coming");
        txtContent.text = LanguageMgr.getText("common/gate/text2");
        txtTitle.text = LanguageMgr.getText("common/gate/title");

        // With zero or one active pet there is nothing to cycle to, so both arrows are hidden.
        if (PlayerDataManager.Instance.PlayerData.ActivePetList.Count() <= 1)
        {
            btnRight.gameObject.SetActive(false);
            btnLeft.gameObject.SetActive(false);
        }

        setSelectedCurrentPet(0);
    }

    void setSelectedCurrentPet(int idx)
    {
        var activePetIdx = PlayerDataManager.Instance.PlayerData.ActivePetList;
        var count = 0;
        // ActivePetList is walked with a counter rather than indexed, so it only needs to be
        // enumerable. An index past its end selects nothing and leaves both the shown pet and
        // currentIdx unchanged.
        foreach (var petIdx in activePetIdx)
        {
            if(count == idx)
            {
                setPet(PlayerDataManager.Instance.PlayerData.GetPetByID(petIdx));
                this.currentIdx = idx;
                break;
            }
            count++;
        }

    }

    void setPet(McPet pet)
    {
        individuality.SetIndividual(pet);
        individuality.RefreshChart();

        // Pet
        txtCharName.text = pet.Alias;
        txtCharLv.text = "Lv." + pet.Level;


        var spriteName = StaticDataManager.Instance.getPetModelTexture(pet.PID).PrefabName;
        // Portrait sprites are named after the model's prefab name with a _tennis suffix, and
        // preserveAspect stops the sprite from stretching to the image rect.
        imgChar.sprite = CCSpriteController.Instance.getSpriteByName(spriteName + "_tennis");
        imgChar.preserveAspect = true;
    }
}
