/*
 * Plays the menu and farm screens as a player would, through text commands that tap, type, drag
 * and wait. The results are read back from the texts on screen, the saved files and PlayerData.
 * NewPlayer gives most tests a profile, a pet and an open scene. The step counter tests feed
 * answers to the Android helper through the same commands and unbind it again in finally.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The jobs the home menu and the farm lead to: the player's profile form, the pet profile, settings and
// share, the selfie, the run counter and the crystals, each run through the game's screens.
public class MenuJobTests
{
    /// <summary>
    /// Reads the text of the Text component on the object at that hierarchy path.
    /// </summary>
    static string Shown(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// The message line of the alert HUD the forms raise on invalid input.
    /// </summary>
    static string Alert() { return Shown("DonkuHUD/Bg/ContentContainer/Container/Text"); }
    /// <summary>
    /// Each line is one command, and All stops at the first command that fails and returns false.
    /// </summary>
    static bool Run(string commands) { return commands.Split('\n').All(Commands.Execute); }

    /// <summary>
    /// Boots the world, creates a profile with sex 1, age group 18, height 150 and weight 45, and
    /// creates pet 212. With a scene name, it opens that scene and waits until it is active.
    /// </summary>
    static void NewPlayer(string scene = null)
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        TestWorld.LoadBundles("farm", "pet_212");
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerProfile = new PlayerProfile("Alice", 1, 18, 150f, 45f);
        PlayerDataManager.Instance.PlayerData.createNewPetData(212);
        if (scene == null)
            return;
        SceneManager.Instance.replaceScene(scene);
        TestWorld.RunUntil(() => Player.ActiveSceneName == scene);
        // The main game scene gets 2 s to settle and every other scene 0.5 s, before any tutorial
        // is closed.
        Player.RunSeconds(scene == "MainGameScene" ? 2f : 0.5f);
        // A new player's first visit to the farm opens its tutorial, which the player closes.
        if (HUDController.Instance.findHUD<TutorialHUD>() != null)
            Assert.True(Run("tap TutorialHUD/Bg/Container/BtnClose\nwait 1"));
    }

    [Fact]
    public void TheNewPlayersFormNamesAnEmptyHeightThenTakesTheProfile()
    {
        TestWorld.Boot();
        PlayerDataManager.Instance.createNewData();
        SceneManager.Instance.replaceScene("MainMenuScene");
        Player.RunSeconds(1f);
        // Name and weight are filled in but height is left empty, so the credit button raises the
        // height alert instead of saving.
        Assert.True(Run("tap BtnStartParent\nwait 1\ntype Name/InputField Alice\ntype Weight/InputField 45\ntap BtnCredit\nwait 1"));
        Assert.Equal("Please enter your height.", Alert());
        Assert.True(Run("tap BtnConfirm\nwait 1\ntype Height/InputField 150\ntap Sex/Group/Female\ntap BtnCredit\nwait 1"));
        var profile = PlayerDataManager.Instance.PlayerProfile;
        // Tapping the Female toggle stores sex 0. The age group keeps 18, since no age toggle was
        // tapped.
        Assert.Equal(new object[] { "Alice", 0, 18, 150f, 45f }, new object[] { profile.Name, profile.Sex, profile.AgeGroup, profile.Height, profile.Weight });
    }

    [Fact]
    public void ThePetProfileOpensOnAHeldBadgeAndRenamingRefusesAnEmptyName()
    {
        NewPlayer("MainGameScene");
        PlayerDataManager.Instance.PlayerData.CurrentPet.Weight = 45f;
        PlayerDataManager.Instance.PlayerData.CurrentPet.Height = 150f;
        Assert.True(Run("hold McStatus 1\nwait 1"));
        // BMI is weight over height in metres squared: 45 / 1.5² = 20. The last point of the step
        // chart shows 0 for a pet with no steps.
        Assert.Equal("20", Shown("DonkuProfileHUDNew/Bg/Container/HealthInfo/bmiPart/bmiBar/bar/currentBmi/textBg/Text"));
        Assert.Equal("0", Shown("DonkuProfileHUDNew/Bg/Container/HealthInfo/stepPart/chart/points/6/Text"));
        Assert.True(Run("tap tEvolution\nwait 1"));
        Assert.Equal("LV.20", Shown("DonkuProfileHUDNew/Bg/Container/EvolutionInfo/EvolutionLine/DonkuLv20/txtState/Text"));
        // An empty name is refused with an alert, and the HUD stays open for the retry.
        Assert.True(Run("tap BtnEdit\nwait 1\ntype RenameHUD/Bg/InputField \"\"\ntap RenameHUD/Bg/BtnNext\nwait 1"));
        Assert.Equal("Please enter a name.", Alert());
        Assert.True(Run("tap BtnConfirm\nwait 1\ntype RenameHUD/Bg/InputField kiko\ntap RenameHUD/Bg/BtnNext\nwait 1"));
        // The name typed in lower case is shown and stored in upper case.
        Assert.Equal("KIKO", Shown("DonkuProfileHUDNew/Bg/Container/Top/TxtName"));
        Assert.Equal("KIKO", PlayerDataManager.Instance.PlayerData.CurrentPet.Alias);
        Assert.True(Run("tap DonkuProfileHUDNew/Bg/Container/BtnClose\nwait 1"));
    }

    [Fact]
    public void TheProfileEditRefusesAnEmptyHeightAndSavesTheNewOne()
    {
        NewPlayer("MainGameScene");
        // Clearing the height in the edit form raises the same alert as the new player's form.
        Assert.True(Run("tap Menu/BtnMenu\nwait 1\ntap Menu/BtnProfile\nwait 1\ntap ProfileHUD/Bg/Container/Top/BtnEdit\nwait 1\ntype Height/InputField \"\"\ntap BtnCredit\nwait 1"));
        Assert.Equal("Please enter your height.", Alert());
        Assert.True(Run("tap BtnConfirm\nwait 1\ntype Name/InputField Bob\ntype Height/InputField 180\ntype Weight/InputField 81\ntap Age/Group/Female\ntap BtnCredit\nwait 1"));
        Assert.Equal("Bob", Shown("ProfileHUD/Bg/Container/Top/TxtName"));
        // Tapping Age/Group/Female stores age group 25, and the profile text file holds the new
        // name next to that value.
        Assert.Contains("\"name\":\"Bob\",\"ageGroup\":25", FileUtils.Instance.loadTextFile("playerProfile", ".txt"));
        Assert.True(Run("tap ProfileHUD/Bg/Container/BtnClose\nwait 1"));
    }

    [Fact]
    public void SettingsNameTheNextLanguageKeepTheQualityStepAndShareOffersItsApps()
    {
        NewPlayer();
        var quality = QualityMgr.Instance.QualityLv;
        var language = LanguageMgr.Instance.getLanguage();
        LanguageMgr.Instance.setLanguage(LanguageMgr.LanguageType.LANG_EN);
        try
        {
            // The menu's settings and share buttons push these HUDs.
            HUDController.Instance.pushHUD("SettingHUD", true);
            // The language button switches to the next language, and the slider sets quality step
            // 2.
            Assert.True(Run("wait 1\ntap Language/Button\ntype Quality/Slider 2\ntap Sound/Group/Off"));
            Assert.Equal("日本語", Shown("SettingHUD/Bg/Toggles/Language/Button/Text"));
            Assert.Equal(LanguageMgr.LanguageType.LANG_JP, (LanguageMgr.LanguageType)PlayerPrefs.GetInt("language"));
            Assert.False(McAppController.instance.SEManager.IsEnabled);
            Assert.True(Run("tap SettingHUD/Bg/BtnClose\nwait 1"));
            // The quality chosen on the slider is in effect as High once the settings HUD is
            // closed.
            Assert.Equal(McDef.QualityLv.High, QualityMgr.Instance.QualityLv);
        }
        finally
        {
            // Language, quality and sound are put back so later tests start from the same
            // settings.
            LanguageMgr.Instance.setLanguage(language);
            QualityMgr.Instance.QualityLv = quality;
            McAppController.instance.SEManager.IsEnabled = true;
        }
        var share = HUDController.Instance.pushHUD("ShareHUD", true);
        // The first four buttons of the share HUD are its app buttons, in this order.
        Assert.Equal(new[] { "Facebook", "WhatsApp", "WeChat", "Instagram" }, share.GetComponentsInChildren<Button>().Select(b => b.name).Take(4));
        Assert.True(Run("wait 1\ntap ShareHUD/Bg/Content/Facebook\ntap ShareHUD/Bg/BtnClose\nwait 1"));
        // A destroyed UnityEngine.Object converts to false, so closing the HUD destroyed it.
        Assert.False(share);
    }

    [Fact]
    public void AStickerIsPlacedMovedAndThrownAwayAndThePhotoIsWritten()
    {
        NewPlayer("SelfieScene");
        var scene = GameObject.Find("SelfieScene").transform;
        Assert.True(Run("tap BtnEmojiGallery\nwait 1"));
        // The second cell's picture, where the player sees it (the gallery is an overlay: world points are screen points).
        var cell = UnityEngine.Object.FindObjectsOfType<EmojiGridViewItem>().First(c => c.idx == 1).transform.Find("Image").position;
        // The invariant culture keeps a dot as the decimal mark, so the command parser reads the
        // coordinates.
        Assert.True(Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch {0} {1}\nwait 1", cell.x, cell.y)));
        var sticker = scene.Find("2(Clone)");
        Assert.True(Run("drag 360 640 600 1000 0.5\nwait 1"));
        // A drag starting at the screen centre, where the placed sticker lies, carries it to the
        // drag's end point.
        Assert.Equal(new Vector2(600, 1000), (Vector2)sticker.position);
        // Dropping the sticker at the top-left corner throws it away, so its object is destroyed.
        Assert.True(Run("drag 600 1000 60 1220 1\nwait 1"));
        Assert.False(sticker);
        var shots = Path.Combine(Application.persistentDataPath, "screenCapture");
        int before = Directory.Exists(shots) ? Directory.GetFiles(shots).Length : 0;
        Assert.True(Run("tap BtnTake\nwait 1"));
        // Taking the photo writes exactly one new file into the screen capture folder.
        Assert.Equal(before + 1, Directory.GetFiles(shots).Length);
    }

    [Fact]
    public void ThePetInTheShotFollowsTheFingerAndStaysThere()
    {
        NewPlayer("SelfieScene");
        var pet = UnityEngine.Object.FindObjectOfType<RuntimeDonku>().transform;
        var start = pet.position;
        Assert.True(Run("drag 360 640 200 400 1\nwait 1"));
        // Dragging from the centre towards a lower x and y moves the pet the same way on both
        // axes.
        Assert.True(pet.position.x < start.x && pet.position.y < start.y);
        var moved = pet.position;
        Player.RunSeconds(1f);
        // After the drag ends, the pet stays where it was dropped and does not drift back.
        Assert.Equal(moved, pet.position);
    }

    /// <summary>
    /// The command prefix that sets the answer of a member on the Android step counter helper, the
    /// same members AndroidJava.Set writes to.
    /// </summary>
    const string Helper = "android com.valletix.donku.runner.DonkuStepCounterHelper.";

    [Fact]
    public void AnsweredStepsGiveDistanceSpeedCaloriesAndTimeAndResetKeepsTheDayAndStartsTheCountAgain()
    {
        NewPlayer("CounterScene");
        var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        // Today's stored step total before the run, so the reset can be checked as an addition.
        int day = StepCounterController.Instance.findRecod(DateTime.Now.ToShortDateString());
        try
        {
            // The service reports bound, 1200 steps and 600000 ms, which is 10 minutes. Tapping
            // the tips text refreshes the view.
            Assert.True(Run(Helper + "isBindedService true\n" + Helper + "_getStepsJNI 1200\n" + Helper + "_getdurationJNI 600000\ntap CounterScene/txtTips"));
            Assert.Equal("1200 <color=#ffff00>steps</color>", Shown("CounterScene/Result/Step/Text"));
            // 1200 steps at 0.75 m each give 900 m, shown as 0.90 km. 900 m over 600 s gives 1.50
            // m/s.
            Assert.Equal("0.90 <color=#ffff00>km</color>", Shown("CounterScene/Result/Distance/Text"));
            Assert.Equal("1.50 <color=#ffff00>m/s</color>", Shown("CounterScene/Result/Speed/Text"));
            Assert.Contains("54.27", Shown("CounterScene/Result/Calories/Text"));
            Assert.Equal("10:00", Shown("CounterScene/TimerNode/Text"));
            Assert.True(Run("tap BtnReset"));
            // Reset adds the run's 1200 steps to today's record.
            Assert.Equal(day + 1200, StepCounterController.Instance.findRecod(DateTime.Now.ToShortDateString()));
            // The next run's first answer is its own baseline: the pet's weight does not change.
            float weight = pet.Weight;
            // After the reset, the run starts over, and 800 steps are shown on their own rather
            // than added to the earlier 1200.
            Assert.True(Run(Helper + "_getStepsJNI 800\n" + Helper + "_getdurationJNI 300000\ntap CounterScene/txtTips"));
            Assert.Equal("800 <color=#ffff00>steps</color>", Shown("CounterScene/Result/Step/Text"));
            Assert.Equal(weight, pet.Weight);
        }
        finally
        {
            // Unbinds the helper even when an assertion fails, so later tests do not see a bound
            // service.
            AndroidJava.Set("com.valletix.donku.runner.DonkuStepCounterHelper.isBindedService", false);
        }
    }

    [Fact]
    public void AFasterRunBurnsAtAHigherRateAndMakesThePetLighter()
    {
        NewPlayer("CounterScene");
        var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        pet.Weight = 45f;
        try
        {
            Assert.True(Run(Helper + "isBindedService true\n" + Helper + "_getStepsJNI 1200\n" + Helper + "_getdurationJNI 600000\ntap CounterScene/txtTips"));
            // Only the step answer changes. At 2500 steps the same 10 minutes give 1875 m / 600 s
            // ≈ 3.13 m/s.
            AndroidJava.Set("com.valletix.donku.runner.DonkuStepCounterHelper._getStepsJNI", 2500);
            ((RunCounterScene)SceneManager.Instance.getScene()).updateView();
            // 3.13 m/s is 11.8 METs: 1302.5 kcal a day * 11.8 / 24 for 10 minutes.
            Assert.Contains("106.73", Shown("CounterScene/Result/Calories/Text"));
            // The faster run takes the pet from 45 kg into the range 44.96–44.97 kg.
            Assert.InRange(pet.Weight, 44.96f, 44.97f);
        }
        finally
        {
            AndroidJava.Set("com.valletix.donku.runner.DonkuStepCounterHelper.isBindedService", false);
        }
    }

    [Fact]
    public void AFarmCrystalIsCollectedOnceAndTheCastleShowsTheCrystalCounts()
    {
        NewPlayer("MainGameScene");
        Func<FarmFragmentHandler[]> crystals = () => UnityEngine.Object.FindObjectsOfType<FarmFragmentHandler>();
        // Sums the owned fragments of the seven ids 105 to 111, one for each crystal colour.
        Func<int> owned = () => Enumerable.Range(105, 7).Sum(i => PlayerDataManager.Instance.PlayerData.GetFragmentCount(i));
        Assert.Equal(3, crystals().Length);
        // The crystals lie where the run's first visit to the farm dropped them at random, one in ten of them behind a
        // building that takes the tap instead: the one tapped is set down on the floor at the centre of the view.
        var view = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f));
        // The ray from the screen centre meets the floor y = 0 at distance -origin.y /
        // direction.y. For example, an origin at height 10 with direction y -0.5 meets it at
        // distance 20.
        GameObject.Find("FarmFragments").transform.GetChild(0).position = view.GetPoint(-view.origin.y / view.direction.y);
        int before = owned();
        Assert.True(Run("tap FarmFragment(Clone)#1\nwait 1"));
        Assert.Equal(before + 1, owned());
        // The tapped crystal is collected once: one more owned and one fewer lying on the farm.
        Assert.Equal(2, crystals().Length);
        SceneManager.Instance.replaceScene("MainGameScene");
        Player.RunSeconds(2f);
        // Reopening the scene keeps the two crystals left and does not drop new ones.
        Assert.Equal(2, crystals().Length);
        Assert.True(Run("tap Castle\nwait 1\ntap Crystal/Button\nwait 1"));
        Assert.Equal("CrystalUnlock", Player.ActiveSceneName);
        var shown = new[] { "Red", "Orange", "Yellow", "Green", "Blue", "Indigo", "Violet" }.Select(c => Shown("CrystalUnlock/Base/Crystal/" + c + "/Text"));
        // Each crystal text starts with its count before the '/', and the seven counts add up to
        // all the fragments owned.
        Assert.Equal(owned(), shown.Sum(t => int.Parse(t.Split('/')[0])));
    }
}
