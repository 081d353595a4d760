/*
 * Shows the title screen with three buttons: start logs in once, news opens the configured web
 * address, and reset wipes local saves after confirmation. Awake wires the buttons, and Start
 * animates the start button in, starts the music and loads the language-specific title sprites.
 * newProfile builds a fresh player profile from a form and moves on to the egg scene.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScene : FENSALIXScene
{
    [SerializeField] Image imgLogo;
    [SerializeField] Image imgStart;
    
    McButton btnStart;
    UnityEngine.UI.Button btnNews;
    UnityEngine.UI.Button btnGame2;
    FENSALIXButtonBase btnReset;

    /// <summary>
    /// Set on the first login attempt and never cleared in this class, so later taps and a
    /// confirmed reset do not start a second login.
    /// </summary>
    bool loggingIn = false;

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
    }

    public override void Awake()
    {
        base.Awake();
        
        btnStart = GetComp<McButton>("BtnStartParent");
        btnStart.AddOnClickListener(a => DoLogin());
        
        btnNews = GetComp<UnityEngine.UI.Button>("BtnNews");
        btnNews.onClick.AddListener(() =>
        {
            Application.OpenURL(McAppController.instance.Configuration.WebUrl);
        });
        
        
        btnReset = GetComp<FENSALIXButtonBase>("ResetBtn");
        btnReset.AddOnClickListener(a =>
        {
            // After confirmation with button 1, this clears PlayerPrefs and the three save files,
            // then logs in without the server's copy of the player: a new game.
            var hud = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/146"), HUD.HUDType.kTrueFalse, null);
            hud.OnAlertButtonDidClickEvent += (name, button) =>
            {
                if (button == 1)
                {
                    PlayerPrefs.DeleteAll();
                    FileUtils.Instance.deleteFile(string.Empty, "playerData.txt");
                    FileUtils.Instance.deleteFile(string.Empty, "playerProfile.txt");
                    FileUtils.Instance.deleteFile(string.Empty, "extraPlayerData.txt");

                    APIManager.getInstance().restorePlayer = false;
                    DoLogin();
                }
            };
        });

        btnReset.GetComponentInChildren<Text>().text = LanguageMgr.getText("common/reset");
    }

    private void InitLang()
    {
        // Both sprites come from the language-specific lookup, so the title image and the tap
        // prompt follow the current language.
        imgStart.sprite = CCSpriteController.Instance.getSpriteByName_Lang("ui_title_TAP_TO_START");
        imgLogo.sprite = CCSpriteController.Instance.getSpriteByName_Lang("ui_title_logo");
    }

    void DoLogin()
    {
        if (!loggingIn)
        {
            loggingIn = true;
        
            APIManager.getInstance().simpleLogin();
        }
    }
    
    void newProfile()
    {
        PlayerDataManager.Instance.createNewData();
        PlayerProfileHUD profileHUD = (PlayerProfileHUD) HUDController.createHUD(string.Empty, string.Empty, "PlayProfileHUD", HUD.HUDType.kCustom, null);
        // Plain assignment replaces any handler already attached to the HUD.
        profileHUD.OnAlertButtonDidClickEvent = delegate (HUD a, int b)
        {
            Dictionary<string, object> content = profileHUD.getContent();
            // The direct casts need content to hold a boxed int or string of exactly that type,
            // while height and weight go through Convert and also accept other numeric types.
            int petType = (int)content["sex"];
            int petAge = (int)content["age"];
            string petName = (string)content["name"];
            float height = Convert.ToSingle(content["height"]);
            float weight = Convert.ToSingle(content["weight"]);
            PlayerDataManager.Instance.PlayerProfile = new PlayerProfile(petName, petType, petAge, height, weight);
            // The new profile is stored before EggScene loads, and its height and weight there
            // feed the hatched pet.
            SceneManager.Instance.replaceScene("EggScene");
        };
        HUDController.Instance.pushHUD(profileHUD, true);
    }

    void profileNext(Dictionary<string, object> dict)
    {
    }

    // Use this for initialization
    void Start()
    {
        // The button starts at zero scale with z at 1, and both axes grow to 1 over 0.25 s after a
        // 0.75 s delay, so it pops in.
        btnStart.rectTransform.localScale = new Vector3(0, 0, 1);
        btnStart.rectTransform.DOScaleX(1, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.75f);
        btnStart.rectTransform.DOScaleY(1, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.75f);

        McAppController.instance.BGMManager.LoopBGMSimple(1);
        
        btnReset.transform.GetComponent<Text>().text = LanguageMgr.getText("common/reset");

        InitLang();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
