using System;
using System.Reflection;
using Builder;
using UnityEngine;
using Xunit;

// The farm as GameWorld drives it, on the templates of the asset host's farm bundle: buying and
// placing items on the grid, its overlap and path rules, the saved layout, and planting with the
// water the towers give.
public class FarmTests
{
    static readonly Lazy<PlayerData> Player = new Lazy<PlayerData>(() =>
    {
        TestWorld.Boot();
        PlayerDataManager.Instance.createNewData();
        PlayerDataManager.Instance.PlayerData.createNewPetData(201);
        return PlayerDataManager.Instance.PlayerData;
    });

    // The serialized fields the farm's scene gives; the templates come from the asset host's farm
    // bundle and the layout from PlayerData. beforeAwake stands for GameWorld's Awake, which may run first.
    static FarmManager Farm(Action<FarmManager> beforeAwake = null)
    {
        TestWorld.LoadBundles("farm");
        var go = new GameObject("Farm");
        go.SetActive(false);
        var farm = go.AddComponent<FarmManager>();
        Set(farm, "farmItemBasePrefab", Resources.Load<GameObject>("Prefab/FarmItemInstance"));
        Set(farm, "rayCastCamera", new GameObject("Camera", typeof(Camera)).AddComponent<RaycastColliderCamera>());
        Set(farm, "gridParent", new GameObject("Grid").transform);
        Set(farm, "gridPrefab", Resources.Load<GameObject>("Prefab/MeshRenderer"));
        Set(farm, "width", 6);
        Set(farm, "height", 6);
        beforeAwake?.Invoke(farm);
        go.SetActive(true);
        return farm;
    }

    static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); ; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) { f.SetValue(target, value); return; }
        }
    }

    static FarmManager NewFarm()
    {
        Player.Value.FarmData = null;
        return Farm();
    }

    [Fact]
    public void ABoughtFacilityIsPlacedWhereItFitsAndPaidOnConfirm()
    {
        var farm = NewFarm();
        var money = Player.Value.Money;
        farm.Create(30);
        Assert.False(farm.CanApply);
        farm.SelectedInstance.SetPosition(2, 2);
        Assert.True(farm.CanApply);
        farm.Apply(true);
        Assert.Equal(money - 200, Player.Value.Money);
        Assert.True(farm.hasFacility(30) && farm.SelectItem(-1));

        Assert.False(farm.reachMaxFacility(30));

        farm.Create(30);
        farm.SelectedInstance.SetPosition(3, 3);
        Assert.False(farm.CanApply);
        farm.SelectedInstance.SetPosition(4, 4);
        farm.Apply(true);
        Assert.Equal(money - 400, Player.Value.Money);
        Assert.True(farm.reachMaxFacility(30));
    }

    [Fact]
    public void AnItemAcrossTheFarmCutsThePath()
    {
        var farm = NewFarm();
        var from = new Vector3(0.5f, 0, 0.5f);
        var to = new Coordinate2D(5, 0);
        Assert.NotNull(farm.FindPath(from, to, to));
        for (int y = -1; y < 8; y += 2)
            farm.Create(30, 3, y, 0);
        Assert.Null(farm.FindPath(from, to, to));
    }

    [Fact]
    public void TheLayoutAndTheExtensionsAreSavedAndLoaded()
    {
        var farm = NewFarm();
        farm.Create(33, 3, 2, 1);
        farm.Create(804);
        Assert.Equal(new Coordinate2D(12, 12), farm.FarmSize);

        var loaded = Farm(f => f.Create(801));
        var item = loaded.FindInstance(33);
        Assert.Equal(new[] { 3, 2, 1 }, new[] { item.X, item.Y, item.Quadrant });
        Assert.True(loaded.HasItem(801) && loaded.HasItem(804) && !loaded.HasOverlapped(new Coordinate2D(9, 9)));
    }

    [Fact]
    public void AfterAPlotIsRemovedANewItemIsDraggedWithNothingFailing()
    {
        var farm = NewFarm();
        farm.Create(903, 2, 2, 0);
        farm.FindInstance(903).Remove();
        UnityEngine.StandIn.Player.RunFrame();
        var log = new System.IO.StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            // A new item is dragged as it is created.
            farm.Create(34);
            farm.StopDrag();
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void PlantingACropOnAPlotTakesWaterThatTheTowersGive()
    {
        var farm = NewFarm();
        farm.Create(34, 0, 0, 0);
        farm.Create(903, 2, 2, 0);
        farm.UpdateWaterAmount();
        Assert.Equal(5, Player.Value.Water);
        Assert.True(((FarmGrowablePlaceholder)farm.FindInstance(903).Handler).SpawnFarm(50));
        Assert.Equal(4, Player.Value.Water);
        Assert.True(farm.HasItem(50) && !farm.HasItem(903));
    }

    // Two drags on an empty spot of the farm (its top, clear of the HUD and the pet), each released
    // as a click: the second is a drag of its own, begun by a start-drag before any drag move.
    [Fact]
    public void AfterADragReleasedAsAClickTheNextDragBeginsWithItsOwnStartDrag()
    {
        CareTests.Farm(301);
        var events = new System.Collections.Generic.List<InputManager.InputControl>();
        GameWorld.Instance.GetComponent<InputManager>().DidReceiveInputControl += (control, at, info) => events.Add(control);
        Assert.True(UnityEngine.StandIn.Commands.Execute("drag 360 1000 360 1100 0.2"));
        Assert.Contains(InputManager.InputControl.kInputStartDrag, events);
        UnityEngine.StandIn.Player.RunSeconds(0.5f);
        events.Clear();
        Assert.True(UnityEngine.StandIn.Commands.Execute("drag 360 1000 360 1100 0.2"));
        Assert.Equal(InputManager.InputControl.kInputStartDrag, events.Find(e => e == InputManager.InputControl.kInputStartDrag || e == InputManager.InputControl.kInputDraging));
    }

    // A pet's eye as its model carries it: the blink shows the open cell between blinks (2 to 4 s)
    // and the closed cell only for the blink (0.2 s).
    [Fact]
    public void ABlinkingEyeIsOpenBetweenBlinksAndClosedOnlyForTheBlink()
    {
        TestWorld.Boot();
        var go = new GameObject("Eyes");
        go.SetActive(false);
        var mapper = go.AddComponent<SimplePixelOffsetMapper>();
        var eye = new SimplePixelOffsetMapper.EmotionData { mesh = go.AddComponent<MeshRenderer>() };
        eye.mesh.sharedMaterial = new Material((Shader)null);
        Set(mapper, "emotionData", new[] { eye });
        Set(mapper, "sliceX", 4);
        Set(mapper, "sliceY", 2);
        var blink = go.AddComponent<EyeBlink>();
        Set(blink, "pxOffsetMapper", mapper);
        Set(blink, "openEyeIndex", 1);
        Set(blink, "closeEyeIndex", 2);
        Set(blink, "minBlinkTime", 2f);
        Set(blink, "maxBlinkTime", 4f);
        Set(blink, "blinkDuration", 0.2f);
        go.SetActive(true);
        int open = 0, closed = 0;
        for (float t = 0; t < 5f; t += UnityEngine.StandIn.Player.FrameStep)
        {
            UnityEngine.StandIn.Player.RunFrame();
            if (mapper[0] == 1) open++;
            if (mapper[0] == 2) closed++;
        }
        Assert.InRange(closed, 1, (open + closed) / 10);
    }
}
