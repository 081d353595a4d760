using System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Pet care on the farm, entered through the scene table as after the hatch, with typed commands for the
// player's finger: feeding, the vaccine.
public class CareTests
{
    // A new player whose pet (pid) the edit sets up, on the farm with its tutorial closed.
    internal static McPet Farm(int pid, Action<McPet> edit = null)
    {
        TestWorld.Boot();
        TestWorld.UseSceneTable();
        TestWorld.LoadBundles("farm", "pet_" + pid);
        // The pet's settings come with its bundle, which the tests' boot did not fetch.
        StaticDataManager.Instance.getPetModelTexture(pid).initData();
        PlayerDataManager.Instance.createNewData();
        PlayerInventory.Instance.Clear();
        var pet = PlayerDataManager.Instance.PlayerData.createNewPetData(pid);
        edit?.Invoke(pet);
        SceneManager.Instance.replaceScene("MainGameScene");
        TestWorld.RunUntil(() => GameWorld.Instance != null && GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeFarm);
        Player.RunSeconds(1f);
        for (int i = 0; i < 3 && UnityEngine.Object.FindObjectOfType<TutorialHUD>() != null; i++)
        {
            Commands.Execute("tap TutorialHUD/Bg/Container/BtnClose#1");
            Player.RunSeconds(1f);
        }
        return pet;
    }

    [Fact]
    public void ACarrotFlickedUpFromThePlateIsCaughtAndFeedsTheTeen()
    {
        var pet = Farm(301, p => { p.Hunger = 40; PlayerInventory.Instance.AddItem(40, 1); });
        Commands.Execute("tap BtnFood");
        Player.RunSeconds(1f);
        Commands.Execute("tap DonkuFoodGridItem(Clone)");
        // The pet comes to the player, and the food settles on the plate.
        TestWorld.RunUntil(() => GameWorld.Instance.Pet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_PLAYER);
        Player.RunSeconds(3f);
        var food = UnityEngine.Object.FindObjectOfType<PetFood2D>();
        var at = Array.Find(UnityEngine.Object.FindObjectsOfType<Camera>(), c => c.name == "UICamera").WorldToScreenPoint(food.transform.position);
        Assert.True(Commands.Execute(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {0} 1270 0.4", at.x, at.y)));
        Player.RunSeconds(5f);
        Assert.InRange(pet.Hunger, 50f, 100f);
        Assert.True(pet.XP > 0);
        Assert.Equal(0, PlayerInventory.Instance.GetItemCount(40));
    }

    [Fact]
    public void WithNoFoodTheFoodButtonAsksToGetMore()
    {
        Farm(301);
        Commands.Execute("tap BtnFood");
        var ask = string.Format(LanguageMgr.getText("common/alert/106"), LanguageMgr.getText("common/shop/spitem"));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == ask);
        Assert.True(Commands.Execute("tap BtnNo"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<FeedPetLayer>());
    }

    [Fact]
    public void WithNoFoodTheAlertsYesOpensTheFoodShopWhichSellsACarrotAndCloses()
    {
        Farm(301);
        Commands.Execute("tap BtnFood");
        Assert.True(Commands.Execute("tap BtnYes"));
        Player.RunSeconds(1f);
        Assert.True(Commands.Execute("tap ShopItemGrid(Clone)#1"));
        Player.RunSeconds(1f);
        Assert.Equal(5, PlayerInventory.Instance.GetItemCount(40));
        Assert.Equal(4990, PlayerDataManager.Instance.PlayerData.Money);
        Assert.Null(HUDController.Instance.findHUD<ShopHUD>());
    }

    // Time away is applied in one call; a span that crosses a need's threshold is split into passes,
    // and each pass drains only its own minutes, as the same span ticked minute by minute does.
    [Fact]
    public void TimeAwayDrainsTheNeedsAsMuchAsTheSameMinutesTickedOneByOne()
    {
        var away = Farm(301, p => { p.Creativity = 50; p.Hunger = 20; p.CalculateGrowth(100f); });
        var ticked = PlayerDataManager.Instance.PlayerData.createNewPetData(301);
        ticked.Creativity = 50;
        ticked.Hunger = 20;
        for (int i = 0; i < 100; i++)
            ticked.CalculateGrowth(1f);
        Assert.Equal(ticked.Hygiene, away.Hygiene, 1);
        Assert.Equal(ticked.Fun, away.Fun, 1);
    }

    // A sick teen (the minute tick latches the sickness) and the coins the player has.
    static McPet Sick(int money)
    {
        var pet = Farm(301, p => { p.Sickness = 100; p.CalculateGrowth(0.1f); });
        PlayerDataManager.Instance.PlayerData.Money = money;
        Assert.True(pet.IsSick);
        // The awake pet's status bubble shows its sickness.
        var bubble = GameObject.Find("EmotionalNode/Image/Image/Image/Image");
        Assert.True(bubble != null, "no status bubble over the sick pet");
        Assert.StartsWith("ui_home_status_sick", bubble.GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(Commands.Execute("tap BtnFood"));
        return pet;
    }

    [Fact]
    public void ASickPetAskedToEatIsOfferedTheVaccineAndCuredForItsPrice()
    {
        var pet = Sick(500);
        Assert.True(Commands.Execute("tap VaccineHUD/Bg/Buttons/BtnYes"));
        Player.RunSeconds(5f);
        Assert.False(pet.IsSick);
        Assert.Equal(400, PlayerDataManager.Instance.PlayerData.Money);
    }

    [Fact]
    public void WithTooFewCoinsTheVaccineCannotBeBought()
    {
        var pet = Sick(50);
        Assert.True(Commands.Execute("tap VaccineHUD/Bg/Buttons/BtnYes"));
        Assert.True(pet.IsSick);
        Assert.Equal(50, PlayerDataManager.Instance.PlayerData.Money);
        Assert.True(Commands.Execute("tap VaccineHUD/Bg/Buttons/BtnNo"));
    }

    // Called with a double tap, the teen comes up close; two strokes across it (below the pet switch button,
    // which would take the finger) caress it up to three seconds; a caress pets it as it starts and then once
    // each whole second (0.7 fun), not on every frame. The caress mission, when it is the pet's, ends the
    // stroke early with its pop-up.
    [Fact]
    public void CaressingTheTeenForAboutThreeSecondsRaisesItsFunByAboutAPetPerSecond()
    {
        var pet = Farm(301, p => p.Fun = 50);
        Assert.True(Commands.Execute("touch 360 700") && Commands.Execute("touch 360 700"));
        TestWorld.RunUntil(() => GameWorld.Instance.Pet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_PLAYER);
        Player.RunSeconds(2f);
        float before = pet.Fun;
        Assert.True(Commands.Execute("drag 40 860 700 860 2") && Commands.Execute("drag 700 860 40 860 2"));
        Assert.InRange(pet.Fun - before, 0.5f, 3f);
    }
}
