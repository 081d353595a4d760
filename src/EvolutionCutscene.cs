/*
 * Plays the evolution cutscene: the old pet is tinted and scaled along the ease-in curves, then
 * swapped for the new pet, which follows the ease-out curves. onSceneLoaded builds both pets and
 * times the swap, Update advances the clock and moves between the stages, and UpdateColor applies
 * the curves each frame. The scene ends in a rename prompt or a share prompt, and each of them
 * ends by replacing this scene with the one named in nextscene.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionCutscene : FENSALIXScene
{
    public static GameObject inPetPrefab;
    public static GameObject outPetPrefab;

    public AnimatorController inPet;
    public AnimatorController outPet;
    

    public AnimationCurve easeInTranslation = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve easeInScale = AnimationCurve.EaseInOut(0, 0, 1, 1);

    public AnimationCurve easeOutTranslation = AnimationCurve.EaseInOut(1, 1, 0, 0);
    public AnimationCurve easeOutScale = AnimationCurve.EaseInOut(1, 1, 0, 0);

    public Gradient colors = new Gradient();

    private string backScene = string.Empty;

    /// <summary>
    /// Times are in seconds since load. The swap comes at the end of the ease-in curve, and the
    /// ending comes that long plus the length of the ease-out curve; if both curves end at time 1,
    /// for example, the swap is at 1 s and the end at 2 s.
    /// </summary>
    private float timePassed, switchPetTime, endTrasnslationTime;

    /// <summary>
    /// 0 before the swap and 1 after; together with isDone it lets each stage fire once.
    /// </summary>
    private int mode;
    private bool isInited;
    private bool isDone;
    private bool isNeedRename;

    private RuntimeDonku inPetGo;
    private RuntimeDonku outPetGo;
    
    public override void onSceneLoaded(Dictionary<string, object> data)
    {
        // Indexing the map throws if nextscene, currentpet or evolutedpet is missing.
        backScene = (string)data["nextscene"];
        var currentPetId = (string)data["currentpet"];
        var evolutedPetId = (string)data["evolutedpet"];

        if (currentPetId.Contains("101"))
        {
            isNeedRename = true;
        }
        // With an empty id the method returns before isInited is set, so Update and the animation
        // never start.
        if (string.IsNullOrEmpty(currentPetId) || string.IsNullOrEmpty(evolutedPetId))
        {
            return;
        }

        inPetGo = DonkuFactory.createDonku(Convert.ToInt32(currentPetId));
        inPetGo.transform.SetParent(transform, false);
        inPet = inPetGo.animatorController;

        outPetGo = DonkuFactory.createDonku(Convert.ToInt32(evolutedPetId));
        outPetGo.transform.SetParent(transform, false);
        outPet = outPetGo.animatorController;

        timePassed = 0;
        // The last key of each curve gives that curve's length.
        switchPetTime = easeInTranslation.keys[easeInTranslation.length - 1].time;
        endTrasnslationTime = switchPetTime + easeOutTranslation.keys[easeOutTranslation.length - 1].time;

        inPetGo.gameObject.SetActive(true);
        outPetGo.gameObject.SetActive(false);

        // Painting once at time 0 gives the first frame its start tint and scale.
        UpdateColor();

        isInited = true;
    }

    private void Awake()
    {
        // Subscribed here and removed in OnDestroy, so a login reported while this scene lives
        // posts a share 0.5 s later and then leaves through ShareCallback.
        FacebookMgr.Instance.OnLoginFacebook += OnFacebookLogin;
    }

    private void OnFacebookLogin(bool isLogined)
    {
        DOVirtual.DelayedCall(0.5f, () =>
        {
            if (isLogined)
            {
                FacebookMgr.Instance.ShareToFacebook(McAppController.instance.Configuration.WebUrl, McAppController.APP_NAME, LanguageMgr.getText("common/alert/137"), "https://assets.example/pet-icons/" + PlayerDataManager.Instance.PlayerData.CurrentPet.PID + ".png", ShareCallback);
            }
        });
    }

    void Start()
    {
        McAppController.instance.SEManager.PlaySE("hoku_evolve", false);
    }

    void Update()
    {
        if (!isInited) return;

       timePassed += Time.deltaTime;
       // Because of the else-if, the swap and the ending never happen in the same frame, so the
       // ending comes at least one frame after the swap.
       if (timePassed >= switchPetTime && mode == 0)
       {
            mode++;
            inPetGo.gameObject.SetActive(false);
            outPetGo.gameObject.SetActive(true);
       }
       else if (timePassed >= endTrasnslationTime && mode == 1 && !isDone)
       {
            isDone = true;
           
           // isNeedRename is set when currentpet contains 101, which the egg scene passes. This
           // path names the newest pet and leaves with a one-entry dictionary instead of showing a
           // share prompt.
           if (isNeedRename)
           {
               DonkuRenameHUD hud = (DonkuRenameHUD)HUDController.Instance.pushHUD("RenameHUD", true);

               hud.OnAlertButtonDidClickEvent += delegate(HUD a, int b)
               {
                   string text = hud.getText();
                   PlayerDataManager.Instance.PlayerData.LastPet.Alias = text;

                   Dictionary<string, object> dictionary = new Dictionary<string, object>();
                   dictionary.Add("buyOneFkingPet", string.Empty);
                   SceneManager.Instance.replaceScene(backScene, dictionary);
               };
           }
           else
           {
               var hud = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/154"), HUD.HUDType.kTrueFalse, null);
               hud.OnAlertButtonDidClickEvent += (HUD name, int button) =>
               {
                   // Button 1 shares and leaves through the share callback; any other button calls
                   // the callback directly with null, so both paths leave for backScene.
                   if (button == 1)
                   {
                       Debug.Log("https://assets.example/pet-icons/" + PlayerDataManager.Instance.PlayerData.CurrentPet.PID + ".png");
                       FacebookMgr.Instance.ShareToFacebook(McAppController.instance.Configuration.WebUrl, McAppController.APP_NAME, LanguageMgr.getText("common/alert/137"), "https://assets.example/pet-icons/" + PlayerDataManager.Instance.PlayerData.CurrentPet.PID + ".png", ShareCallback);
                   }
                   else
                   {
                       ShareCallback(null);
                   }
               };
           }
       }

       UpdateColor();
    }

    private void ShareCallback(IShareResult result)
    {
        Debug.Log("Share Callback");
        SceneManager.Instance.replaceScene(backScene);
    }

    private void UpdateColor()
    {
        // At exactly the swap time the in-pet branch still runs. After it, the out curves read a
        // clock restarted at the swap, so 1.3 s in total with a 1 s swap reads them at 0.3.
        if (timePassed > this.switchPetTime)
        {
            outPet.SetAdditiveColor(colors.Evaluate(easeOutTranslation.Evaluate(timePassed - this.switchPetTime)));
            outPet.transform.localScale = Vector3.one * easeOutScale.Evaluate(timePassed - this.switchPetTime);
        }
        else
        {
            inPet.SetAdditiveColor(colors.Evaluate(easeInTranslation.Evaluate(timePassed)));
            inPet.transform.localScale = Vector3.one * easeInScale.Evaluate(timePassed);
        }
    }

    private void OnDestroy()
    {
        FacebookMgr.Instance.OnLoginFacebook -= OnFacebookLogin;
    }
}
