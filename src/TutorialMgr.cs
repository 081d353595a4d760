/*
 * Lazily created singleton that shows a tutorial HUD the first time a given tutorial id is checked
 * and records that id as done in the player's extra data. The health_personality, health_volution,
 * status and person_taining ids form one group. The first of them to be checked shows a single HUD
 * covering all four and marks all four done, so none of them shows again.
 */
using System;
using Donku.Quest.Controller;
using Donku.Quest.Model;

public class TutorialMgr
{
    #region Singleton
    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static TutorialMgr instance {
        get {
            if (_instance == null)
            {
                _instance = new TutorialMgr();
            }
            return _instance;
        }
    }
    /// <summary>
    /// singleton
    /// </summary>
    private static TutorialMgr _instance;

    /// <summary>
    /// Initializes a new instance of the <see cref="TutorialMgr" /> class.
    /// </summary>
    public TutorialMgr()
    {
    }
    #endregion

    #region Hud Control
    /// <summary>
    /// 檢查初次執行教學
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void CheckFirstRunTutorial(McDef.TutorialId id)
    {
        // The bathing tutorial shows only in MainGameScene; when it is checked elsewhere it
        // returns without being marked done, so it can still show later.
        if (id == McDef.TutorialId.bathing
            && !SceneManager.Instance.getCurrentScene().Equals("MainGameScene"))
            return;

        // total is never shown through this first-run path; only a direct call to CreateHUD with
        // it shows the combined HUD.
        if (id == McDef.TutorialId.total)    return;

        ExtraPlayerData data = PlayerDataManager.Instance.ExtraPlayerData;
        if (data == null)   return;

        // The HUD is pushed before the done flags are set, and the flags are set whether or not
        // the player finishes the tutorial.
        if (data.GetTutorialDone(id) == false)
        {
            CreateHUD(id);
            if (id == McDef.TutorialId.health_personality
                || id == McDef.TutorialId.health_volution
                || id == McDef.TutorialId.status
                || id == McDef.TutorialId.person_taining)
            {
                PlayerDataManager.Instance.ExtraPlayerData.SetTutorialDone(McDef.TutorialId.health_personality, true);
                PlayerDataManager.Instance.ExtraPlayerData.SetTutorialDone(McDef.TutorialId.health_volution, true);
                PlayerDataManager.Instance.ExtraPlayerData.SetTutorialDone(McDef.TutorialId.status, true);
                PlayerDataManager.Instance.ExtraPlayerData.SetTutorialDone(McDef.TutorialId.person_taining, true);
            }
            else
            {
                PlayerDataManager.Instance.ExtraPlayerData.SetTutorialDone(id , true);
            }
        }
    }

    /// <summary>
    /// 初始化新手教學
    /// </summary>
    public void CreateHUD(McDef.TutorialId id)
    {
            if (id == McDef.TutorialId.health_personality
                || id == McDef.TutorialId.health_volution
                || id == McDef.TutorialId.status
                || id == McDef.TutorialId.person_taining)
            {
                TutorialHUD hud = (TutorialHUD)HUDController.createHUD(string.Empty, string.Empty, "TutorialHUD", HUD.HUDType.kCustom, null);
                // The grouped HUD always starts with status, then adds health_volution,
                // health_personality and person_taining, whichever id triggered it.
                hud.SetTutorialId(McDef.TutorialId.status);
                hud.AddTutorialId(McDef.TutorialId.health_volution);
                hud.AddTutorialId(McDef.TutorialId.health_personality);
                hud.AddTutorialId(McDef.TutorialId.person_taining);
                HUDController.Instance.pushHUD(hud, false);
            }
            else if (id == McDef.TutorialId.total)
            {
                TutorialHUD hud = (TutorialHUD)HUDController.createHUD(string.Empty, string.Empty, "TutorialHUD", HUD.HUDType.kCustom, null);
                // Casts the integers 0 through 10 to TutorialId, adding 11 entries to one HUD.
                for (int i = 0;i < 11; i++)
                {
                    hud.AddTutorialId((McDef.TutorialId)i);
                }
                HUDController.Instance.pushHUD(hud, false);
            }
            else
            {
                TutorialHUD hud = (TutorialHUD)HUDController.createHUD(string.Empty, string.Empty, "TutorialHUD", HUD.HUDType.kCustom, null);
                hud.SetTutorialId(id);
                HUDController.Instance.pushHUD(hud, false);
            }
    }
    #endregion Hud Control
}
