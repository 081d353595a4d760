/*
 * Start menu for the tennis game. Awake finds five buttons by child name. Start sends every click
 * to OnClickBtn, sets the labels through LanguageMgr and checks the first-run tutorial. OnClickBtn
 * goes back, opens MiniGame3 in the chosen mode, requests rankings or shows the how-to HUD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTennisStartPage : FENSALIXScene {

    #region UI Component
    private UICustomButtonBase btnBack;
    private UICustomButtonBase btnPlayerCpu;
    private UICustomButtonBase btnPlayerPlayer;
    private UICustomButtonBase btnRanking;
    private UICustomButtonBase btnHow;
    #endregion

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
    }

    private void Awake()
    {
        // The buttons must be found here, before Start attaches their callbacks.
        base.Awake();
        btnBack = ShortCut.GetComp<UICustomButtonBase>(transform, "backBtn");
        btnPlayerCpu = ShortCut.GetComp<UICustomButtonBase>(transform, "btnPlayerCpu");
        btnPlayerPlayer = ShortCut.GetComp<UICustomButtonBase>(transform, "btnPlayerPlayer");
        btnRanking = ShortCut.GetComp<UICustomButtonBase>(transform, "btnRanking");
        btnHow = ShortCut.GetComp<UICustomButtonBase>(transform, "btnHow");
    }

    // Use this for initialization
    private void Start()
    {
        #region Set Listener
        // Each lambda passes its own button, so a single dispatcher can tell the buttons apart by
        // reference.
        btnBack.SetOnClickCallback(() => { OnClickBtn(btnBack); });
        btnPlayerCpu.SetOnClickCallback(() => { OnClickBtn(btnPlayerCpu); });
        btnPlayerPlayer.SetOnClickCallback(() => { OnClickBtn(btnPlayerPlayer); });
        btnRanking.SetOnClickCallback(() => { OnClickBtn(btnRanking); });
        btnHow.SetOnClickCallback(() => { OnClickBtn(btnHow); });
        #endregion
        InitLang();

        TutorialMgr.instance.CheckFirstRunTutorial(McDef.TutorialId.tennis);
    }

    private void InitLang()
    {
        // Only four labels are set here; the back button keeps its own text.
        Text btxt = ShortCut.GetComp<Text>(btnPlayerCpu.transform, "Text");
        btxt.text = LanguageMgr.getText("common/tennis/pve");

        btxt = ShortCut.GetComp<Text>(btnPlayerPlayer.transform, "Text");
        btxt.text = LanguageMgr.getText("common/tennis/pvp");

        btxt = ShortCut.GetComp<Text>(btnRanking.transform, "Text");
        btxt.text = LanguageMgr.getText("common/mini_game/ranking")	;

        btxt = ShortCut.GetComp<Text>(btnHow.transform, "Text");
        btxt.text = LanguageMgr.getText("common/tennis/how");
    }

	private void OnClickBtn(UICustomButtonBase btn)
    {
        if (btn == btnBack)
        {
            SceneManager.Instance.backScene();
        }
        else if (btn == btnPlayerCpu)
        {
            // Both modes load the same scene. The mode travels as the dictionary key, PVC or PVP,
            // with a null value.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("PVC", null);
            SceneManager.Instance.replaceScene("MiniGame3", data);
        }
        else if (btn == btnPlayerPlayer)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("PVP", null);
            SceneManager.Instance.replaceScene("MiniGame3", data);
        }
        else if (btn == btnRanking)
        {
			// The rank type is set before the request. Id 2 matches the id TennisGameManager
			// uploads scores under.
			UIminiRankingMgr.instance.rankType = UIminiRankingMgr.RankType.TENNIS;
			APIManager.getInstance ().requestMiniGameGetRanking (2);
            return;
        }
        else if (btn == btnHow)
        {
            // Builds a custom TutorialHUD, points it at the tennis tutorial and pushes it onto the
            // HUD stack.
            TutorialHUD tutHud = (TutorialHUD)HUDController.createHUD(string.Empty, string.Empty, "TutorialHUD", HUD.HUDType.kCustom);
            tutHud.SetTutorialId(McDef.TutorialId.tennis);
            HUDController.Instance.pushHUD(tutHud);
        }
    }

    private void Update()
    {
    }
}
