/*
 * Drives the tennis scene's score and finish UI for two modes. onSceneLoaded sets the manager's
 * mode from keys in the scene data, and Start reads that mode to build either the PVE text scores
 * or the PVP rows of five score images, hiding the other group. The score setters are called
 * during play. SetGameEnd(true) shows the finish panel with the coin reward or the PVP winner, and
 * records analytics and quest progress.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TennisUI : FENSALIXScene
{
	private const float PVE_POS_Y = -70f;
	private const float PVP_POS_Y = 61f;
	public const string GAME_MODE_PVP = "PVP";
	public const string GAME_MODE_PVC = "PVC";

	/// <summary>
	/// Five score images per player, filled only in PVP mode; in PVE they stay null.
	/// </summary>
	private UnityEngine.UI.Image[] topScore = new UnityEngine.UI.Image[5];

	private UnityEngine.UI.Image[] botScore = new UnityEngine.UI.Image[5];

	private Color scoreGray = new Color(0.3137255f, 0.3137255f, 0.3137255f, 1f);

	[SerializeField]
	private Text txtCoins;

	[SerializeField]
	private TennisGameManager mgr;

	[SerializeField]
	private UICustomButtonBase btnBack;

	[SerializeField]
	private UICustomButtonBase btnRestart;

	[SerializeField]
	private UnityEngine.UI.Button btnStart;

	[SerializeField]
	private GameObject objFinish;

	private Text txtPveScore;

	private Text txtPveBestScore;

	private Transform pveFinish;

	private Transform pveCoins;

	private TennisUIPvpFinish pvpFinish;

	private Transform pveGroup;

	private Transform pvpGroup;

	public override void onSceneLoaded(Dictionary<string, object> data)
	{
		// PVP wins if both keys are present; with neither, the manager keeps its current mode.
		if (data.ContainsKey(GAME_MODE_PVP))
		{
			this.mgr.CurrentGameMode = TennisGameManager.GameMode.PVP;
		}
		else if (data.ContainsKey(GAME_MODE_PVC))
		{
			this.mgr.CurrentGameMode = TennisGameManager.GameMode.PVE;
		}
	}

	private void Start()
	{
		this.pveCoins = ShortCut.GetComp<Transform>(base.transform, "objFinish/eff_coin_loop");
		this.pveGroup = ShortCut.GetComp<Transform>(base.transform, "PveGroup");
		this.pvpGroup = ShortCut.GetComp<Transform>(base.transform, "PvpGroup");
		this.pveFinish = ShortCut.GetComp<Transform>(this.objFinish.transform, "eff_finish");
		this.pvpFinish = ShortCut.GetComp<TennisUIPvpFinish>(this.objFinish.transform, "eff_pvp_finish");
		if (this.mgr.CurrentGameMode == TennisGameManager.GameMode.PVE)
		{
			this.pvpGroup.gameObject.SetActive(false);
			this.txtPveScore = ShortCut.GetComp<Text>(this.pveGroup, "txtPveScore");
			this.txtPveBestScore = ShortCut.GetComp<Text>(this.pveGroup, "txtPveBestScore");
			this.SetBotPlayerScore(0);
			this.SetPveBestScore(this.mgr.bestScore);
		}
		else
		{
			this.pveGroup.gameObject.SetActive(false);
			// Images are found under P1ScoreGroup/1 to /5 and P2ScoreGroup/1 to /5, and all start
			// gray.
			for (int i = 0; i < 5; i++)
			{
				this.topScore[i] = ShortCut.GetComp<UnityEngine.UI.Image>(this.pvpGroup, "P1ScoreGroup/" + (i + 1).ToString());
				this.topScore[i].color = this.scoreGray;
				this.botScore[i] = ShortCut.GetComp<UnityEngine.UI.Image>(this.pvpGroup, "P2ScoreGroup/" + (i + 1).ToString());
				this.botScore[i].color = this.scoreGray;
			}
		}
		this.btnBack.SetOnClickCallback(new UICustomButtonBase.OnClick(() => {
			OnClickButton(btnBack);
		}
		));
		this.btnRestart.SetOnClickCallback(new UICustomButtonBase.OnClick(() => {
			OnClickButton(btnRestart);
		}
		));
		// The start button's listener here only plays the click sound.
		this.btnStart.onClick.AddListener(delegate ()
		{
			McAppController.instance.SEManager.PlaySE("button_click", false);
		});
		this.btnStart.gameObject.SetActive(true);
		this.objFinish.gameObject.SetActive(false);
		this.InitLang();
	}
	
	private void InitLang()
	{
		Text txt = ShortCut.GetComp<Text>(btnStart.transform, "Text");
		txt.text = LanguageMgr.getText("common/music/start");
	}
	
	private void OnClickButton(UICustomButtonBase btn)
	{
		if (btn == this.btnBack)
		{
			SceneManager.Instance.backScene();
		}
		else if (btn == this.btnRestart)
		{
			// Restart only sets the manager's GameStarted flag.
			this.mgr.GameStarted = true;
		}
	}

	public void SetPveBestScore(int score)
	{
		if (this.mgr.CurrentGameMode == TennisGameManager.GameMode.PVE)
		{
			// For example, a best score of 12 shows as the localised label followed by ": 12".
			this.txtPveBestScore.text = string.Format("{0}: {1}", LanguageMgr.getText("common/tennis/best_score"), score);
		}
	}

	public void SetTopPlayerScore(int score)
	{
		// In PVE the top score has no display and is ignored.
		if (this.mgr.CurrentGameMode == TennisGameManager.GameMode.PVP)
		{
			PlayerScore(this.topScore, score);
		}
	}

	public void SetBotPlayerScore(int score)
	{
		if (this.mgr.CurrentGameMode == TennisGameManager.GameMode.PVE)
		{
			this.txtPveScore.text = string.Format("{0}: {1}", LanguageMgr.getText("common/tennis/score"), score);
		}
		else
		{
			PlayerScore(this.botScore, score);
		}
	}

	/// <summary>
	/// Lights the first score images white and grays the rest, e.g. score 3 gives indexes 0–2 white
	/// and 3–4 gray; 5 or more lights all of them, 0 or less none.
	/// </summary>
	private void PlayerScore(UnityEngine.UI.Image[] imgScore, int score)
	{
		for (int i = 0; i < imgScore.Length; i++)
		{
			// Stops at the first unset image, so in PVE, where the arrays hold no images, nothing
			// changes.
			if (imgScore[i] == null)
			{
				return;
			}
			if (i < score)
			{
				imgScore[i].color = Color.white;
			}
			else
			{
				imgScore[i].color = this.scoreGray;
			}
		}
	}

	public void SetGameEnd(bool isEnd)
	{
		// A false value means play is under way: the start button and finish panel are hidden.
		if (!isEnd)
		{
			this.btnStart.gameObject.SetActive(false);
			this.objFinish.gameObject.SetActive(false);
		}
		else
		{
			this.objFinish.gameObject.SetActive(true);
			this.btnStart.gameObject.SetActive(false);
			// eff_finish is shown in both modes; only its height differs, -70 in PVE and 61 in
			// PVP.
			this.pveFinish.gameObject.SetActive(true);
			if (this.mgr.CurrentGameMode == TennisGameManager.GameMode.PVE)
			{
				this.pveCoins.gameObject.SetActive(true);
				// The reward comes from the manager and is shown as "+N".
				this.txtCoins.text = string.Format("+{0}", this.mgr.GetMoney());
				this.pvpFinish.gameObject.SetActive(false);
				this.pveFinish.localPosition = new Vector3(this.pveFinish.localPosition.x, PVE_POS_Y, this.pveFinish.localPosition.z);
			}
			else
			{
				this.pveCoins.gameObject.SetActive(false);
				this.pveFinish.localPosition = new Vector3(this.pveFinish.localPosition.x, PVP_POS_Y, this.pveFinish.localPosition.z);
				this.pvpFinish.SetWinner(this.mgr.Winner);
				this.pvpFinish.gameObject.SetActive(true);
			}
			// These logs and the quest check run on every SetGameEnd(true) call.
			AnalyticsManager.LogAC("PLAYER_PLAY_TENNIS_TIME", 1.ToString());
			AnalyticsManager.Log("PLAYER_PLAY_TENNIS_TIME", 0.ToString());
			Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.UsingFacility, PlayerDataManager.Instance.PlayerData.CurrentPet.UID, 10);
		}
	}

	private void Update()
	{
	}
}
