/*
 * Tabbed profile popup for the current pet: a health tab with BMI and step charts, and an
 * evolution tab with a level line and an individuality chart. Awake resolves components and wires
 * the edit and close buttons. Start localizes labels, feeds pet data into the subviews, forces the
 * health toggle on, and only then registers the toggle listeners, so that forcing does not call
 * ChangeContent. show always switches to the health panel and refreshes the individuality chart
 * once the panel has grown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;

using CallBack;

public class DonkuProfileHUDNew : HUD
{
    const string basePath = "Bg/Container";
    Button btnClose;
    RectTransform contentTrans;
    CanvasGroup container;

    Toggle togHealth;
    Toggle togEvolution;

    Text txtName;

    RectTransform healthInfo;
    RectTransform evolutionInfo;

    UiDonkuProfileBmi bmiPart;
    UiDonkuProfileStep stepPart;

    UiDonkuProfileLevel evolutionLine;
    UiDonkuProfileIndiv individuality;

    Button btnEdit;


	public DonkuProfileHUDNew() : base()
	{	
	}

	public override void Awake()
	{
        btnEdit = GetComp<Button>(basePath + "/Top/BtnEdit");
        // Each click pushes a new rename HUD and subscribes to it. Any of its alert buttons writes
        // the entered text to the pet's Alias and to the name label.
        btnEdit.onClick.AddListener(() =>
            {
                var hud = (DonkuRenameHUD)HUDController.Instance.pushHUD("RenameHUD", true);
                hud.SetDefaultName(PlayerDataManager.Instance.PlayerData.CurrentPet.Alias);
                hud.OnAlertButtonDidClickEvent += (a, b) =>
                {
                    string s = hud.getText();
                    PlayerDataManager.Instance.PlayerData.CurrentPet.Alias = s;
                    SetDonkuName(PlayerDataManager.Instance.PlayerData.CurrentPet.Alias);
                };
            }
        );

		contentTrans = GetComp<RectTransform>("Bg");
		container = GetComp<CanvasGroup>(basePath);

		btnClose = GetComp<Button>(basePath + "/BtnClose"); 
		btnClose.onClick.AddListener(() => {
			McAppController.instance.SEManager.PlaySE("cancel");
			dismiss();
		});

        txtName = GetComp<Text>(basePath + "/Top/TxtName");

        togHealth = GetComp<Toggle>(basePath + "/Top/tHealth");
        togEvolution = GetComp<Toggle>(basePath + "/Top/tEvolution");
        
        healthInfo = GetComp<RectTransform>(basePath + "/HealthInfo");
        evolutionInfo = GetComp<RectTransform>(basePath + "/EvolutionInfo");

        bmiPart = GetComp<UiDonkuProfileBmi>(basePath + "/HealthInfo/bmiPart");
        stepPart = GetComp<UiDonkuProfileStep>(basePath + "/HealthInfo/stepPart");

        evolutionLine = GetComp<UiDonkuProfileLevel>(basePath + "/EvolutionInfo/EvolutionLine");
        individuality = GetComp<UiDonkuProfileIndiv>(basePath + "/EvolutionInfo/Individuality");

		base.Awake();
	}

	public override void Start()
	{
		base.Start();
        InitLang();
        var playerData = PlayerDataManager.Instance.PlayerData;

        var pet = playerData.CurrentPet;

        // BMI is computed by Utils from the pet's weight and height.
        bmiPart.SetBmi(Utils.calculateBMI(pet.Weight, pet.Height));
        stepPart.ApplyStep();

        evolutionLine.InitView();
        evolutionLine.ApplyDonkuLv(pet);
        individuality.SetIndividual(pet);

        SetDonkuName(pet.Alias);
        // Runs before the listeners below exist, so it changes only the toggles, not the panels.
        if (!togHealth.isOn)
        {
            togHealth.isOn = true;
            togEvolution.isOn = false;
        }
        // Both handlers react only when their toggle turns on; a toggle turning off is ignored,
        // and the other toggle's handler switches the panel.
        togHealth.onValueChanged.AddListener((b) =>
            {
                if (b)
                    ChangeContent(b, false);
            });
        togEvolution.onValueChanged.AddListener((b) =>
            {
                if (b)
                    ChangeContent(false, b);
            });
	}

    public void SetDonkuName(string s)
    {
        txtName.text = s;
    }

    void InitLang()
    {
        // Labels are looked up by path on every call through ShortCut rather than cached.
        Text txtTopHealth = ShortCut.GetComp<Text>(this.transform, basePath + "/Top/tHealth/Label");
        txtTopHealth.text = LanguageMgr.getText("donku/health");
        Text txtEvoLine = ShortCut.GetComp<Text>(this.transform, basePath + "/Top/tEvolution/Label");
        txtEvoLine.text = LanguageMgr.getText("donku/evolution");
        Text txtBmi = ShortCut.GetComp<Text>(this.transform, basePath + "/HealthInfo/bmiPart/txtBmi");
        txtBmi.text = LanguageMgr.getText("donku/bmi_chart");

        Text txtStep = ShortCut.GetComp<Text>(this.transform, basePath + "/HealthInfo/stepPart/txtTitle");
        txtStep.text = LanguageMgr.getText("donku/daily_steps_chart");

        Text txtEvoLineView = ShortCut.GetComp<Text>(this.transform, basePath + "/EvolutionInfo/EvolutionLine/txtTitle");
        txtEvoLineView.text = LanguageMgr.getText("donku/evolutionline");

        Text txtIndividuality = ShortCut.GetComp<Text>(this.transform, basePath + "/EvolutionInfo/Individuality/txtTitle");
        txtIndividuality.text = LanguageMgr.getText("donku/personality");
    }

    /// <summary>
    /// Health wins if both flags are true; with both false, neither panel changes.
    /// </summary>
    void ChangeContent(bool healthOn, bool evolutionOn)
    {
        if (healthOn)
        {
            healthInfo.gameObject.SetActive(true);
            evolutionInfo.gameObject.SetActive(false);
        }
        else if (evolutionOn)
        {
            healthInfo.gameObject.SetActive(false);
            evolutionInfo.gameObject.SetActive(true);
        }
    }

	void Update()
	{
	}


	public override void show()
	{
		this.gameObject.SetActive(true);
        contentTrans.localScale = new Vector3(1, 0, 1);
		container.alpha = 0;
		contentTrans.DOScaleY(1, 0.3f).SetDelay(0.2f).SetEase(Ease.InExpo).OnComplete(() =>
			{
                // Refreshes the chart and resets to the health panel when the scale-in ends,
                // before the fade starts; the toggles' isOn values are not changed here.
                individuality.RefreshChart();
                ChangeContent(true, false);
				container.DOFade(1, 0.3f).SetEase(Ease.InSine).OnComplete(() =>{
					showCallBack();
				});
			});
	}

	public override void dismiss()
	{
        // Fades out, then collapses the height after a 0.2 s delay, and calls hideCallBack last.
        container.DOFade(0, 0.3f).SetEase(Ease.InSine)
            .OnComplete(() =>
                {
                    contentTrans.DOScaleY(0, 0.3f).SetDelay(0.2f).SetEase(Ease.OutExpo).OnComplete(() =>
                        {
                            hideCallBack();
                        });
                });
    }
}
