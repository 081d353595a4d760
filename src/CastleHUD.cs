/*
 * Shows four castle gate requirements as progress bars: farm land extension, collected crystal
 * fragments, the level of the highest-level active pet against 10, and the number of active pets
 * against 2. Awake binds the widgets, computes the land and crystal fractions and wires the
 * buttons. Start fills the localized labels and the two pet-based requirements. The land button
 * opens a shop for the next extension and the crystal button replaces the scene, and both then
 * dismiss this HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class CastleHUD : HUD
{
    Button btnCystal, btnLand;
    Text txtContent;

    Button btnClose;

    // Icon
    Image imgLandIcon, imgCrystalIcon;
    Image imgLevel, imgNumhoku;

    Slider prog_Land, prog_Crystal;
    Slider prog_Lv, prog_numhoku;

    Text txtLand, txtCrystal;
    Text txtTitle,txtLandTitle ,txtCrystalTitle, txtReq1Title, txtReq2Title;
    Text txtReq1Value, txtReq2Value;

    private void Awake()
    {
        base.Awake();
        txtTitle = GetComp<Text>("Bg/Container/Title");
        btnClose = GetComp<Button>("Bg/Container/BtnClose");
        btnLand = GetComp<Button>("Bg/Container/Progress/LandExtended/Button");
        btnCystal = GetComp<Button>("Bg/Container/Progress/Crystal/Button");

        txtReq1Title = GetComp<Text>("Bg/Container/Progress/Require1/Title");
        txtReq2Title = GetComp<Text>("Bg/Container/Progress/Require2/Title");

        txtReq1Value = GetComp<Text>("Bg/Container/Progress/Require1/Text");
        txtReq2Value = GetComp<Text>("Bg/Container/Progress/Require2/Text");

        txtContent = GetComp<Text>("Bg/Container/Content/Text");
        imgLevel = GetComp<Image>("Bg/Container/Progress/Require1/Icon");
        imgNumhoku = GetComp<Image>("Bg/Container/Progress/Require2/Icon");
        imgLandIcon = GetComp<Image>("Bg/Container/Progress/LandExtended/Icon");
        imgCrystalIcon = GetComp<Image>("Bg/Container/Progress/Crystal/Icon");

        prog_Land = GetComp<Slider>("Bg/Container/Progress/LandExtended/Progress Bar");
        prog_Crystal = GetComp<Slider>("Bg/Container/Progress/Crystal/Progress Bar");
        prog_Lv = GetComp<Slider>("Bg/Container/Progress/Require1/Progress Bar");
        prog_numhoku = GetComp<Slider>("Bg/Container/Progress/Require2/Progress Bar");

        txtLand = GetComp<Text>("Bg/Container/Progress/LandExtended/Text");
        txtCrystal = GetComp<Text>("Bg/Container/Progress/Crystal/Text");

        txtLandTitle = GetComp<Text>("Bg/Container/Progress/LandExtended/Title");
        txtCrystalTitle = GetComp<Text>("Bg/Container/Progress/Crystal/Title");
        
        // Set Image
        imgLandIcon.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(801)); // Grass Tile
        imgLandIcon.preserveAspect = true;
        imgCrystalIcon.sprite = CCSpriteController.Instance.getSpriteByName("sp012"); // Crystal
        imgCrystalIcon.preserveAspect = true;

        var nextExtension = GameWorld.Instance.farm.GetNextAvailableExtensionId();
        // When there is no next extension (-1), land counts as complete. Otherwise the fraction is
        // (id % 800 - 1) / 12, so id 805 gives 4/12, shown as 33%.
        setLandExtend(nextExtension == -1 ? 1f : (nextExtension % 800 -1) / 12f);
        // The seven fragment counts are measured against 700 in total, so 350 fragments give 0.5.
        setCystal(getTotalCrystal() / (7 * 100f));

        btnClose.onClick.AddListener(delegate {
            dismiss();
        });

        btnLand.onClick.AddListener(delegate {
            // The next extension is read again at click time rather than reused from Awake. The
            // HUD is dismissed whether or not a shop was opened.
            var nextExtension = GameWorld.Instance.farm.GetNextAvailableExtensionId();
            if(nextExtension != -1)
            {
                // The shop receives the extension id as a one-element int array under the items
                // key and is then pushed.
                HUDController.createHUD(string.Empty, string.Empty, "ShopHUD", HUD.HUDType.kCustom, Utils.dictionaryWithKeyValues( new object[]{ "items", new int[]{nextExtension}}) )
                    .push(true);
            }
            dismiss();
        });
        btnCystal.onClick.AddListener(delegate {
            SceneManager.Instance.replaceScene("CrystalUnlock");
            dismiss();
        });
    }

    // Use this for initialization
    void Start()
    {
        txtContent.text = LanguageMgr.getText("common/gate/text");
        txtTitle.text = LanguageMgr.getText("common/gate/title");
        txtLandTitle.text = LanguageMgr.getText("common/gate/reg3");
        txtCrystalTitle.text = LanguageMgr.getText("common/gate/reg4");
        txtReq1Title.text = LanguageMgr.getText("common/gate/reg1");
        txtReq2Title.text = LanguageMgr.getText("common/gate/reg2");

        // This assumes at least one active pet. The first pet becomes the candidate, and a later
        // pet replaces it only with a strictly higher level, so ties keep the earlier pet.
        var activePetIdx = PlayerDataManager.Instance.PlayerData.ActivePetList;
        McPet pet = null;
        foreach (var petIdx in activePetIdx)
        {
            var temp = PlayerDataManager.Instance.PlayerData.GetPetByID(petIdx);

            if (pet == null) { pet = temp; }
            if (pet.Level < temp.Level)
            {
                pet = temp;
            }
        }

        setLevel(pet.PID,(int) pet.Level);
        setNumHoku(pet.PID, activePetIdx.Count());
    }

    void setNumHoku(int pid , int count)
    {
        var spriteName = StaticDataManager.Instance.getPetModelTexture(pid).PrefabName;
        imgNumhoku.sprite =  CCSpriteController.Instance.getSpriteByName(spriteName + "_tennis");
        // The count is measured against two pets, so one active pet shows 1/2 and a half-full bar.
        txtReq2Value.text = string.Format("{0}/{1}", count, 2);
        prog_numhoku.value = (count/2f);
    }

    void setLevel(int pid , int level)
    {
        var spriteName = StaticDataManager.Instance.getPetModelTexture(pid).PrefabName;
        imgLevel.sprite = CCSpriteController.Instance.getSpriteByName(spriteName + "_tennis");
        txtReq1Value.text = string.Format("{0}/{1}", level, 10);
        // The level is measured against 10, so level 4 shows 4/10 and a bar value of 0.4.
        prog_Lv.value = (level / 10f);
    }

    void setCystal(float value)
    {
        prog_Crystal.value = value;
        // The format multiplies by 100 and keeps one decimal, so 0.5 shows as 50.0%. The button is
        // hidden only when the value is exactly 1.
        txtCrystal.text = string.Format("{0:0.0%}", value);
        btnCystal.gameObject.SetActive( value == 1f ? false : true);
    }

    void setLandExtend(float value)
    {
        prog_Land.value = value;
        // Whole percent, so 0.3333 shows as 33%.
        txtLand.text = string.Format("{0:0%}", value);
        btnLand.gameObject.SetActive( value == 1f ? false : true);
    }

    int getTotalCrystal()
    {
        int sum = 0;
        // Fragment ids run from 105 to 111, and this count of 7 matches the 7 * 100 divisor used
        // in Awake.
        for (int i = 0; i < 7; i++)
        {
            var elementFrag = PlayerDataManager.Instance.PlayerData.GetFragmentCount(105 + i);
            sum += elementFrag;
        }
        return sum;
    }
}
