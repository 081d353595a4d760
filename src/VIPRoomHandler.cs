/*
 * Chainable VIP room facility whose start and end decorations follow its place in the player's VIP
 * room order. New rooms take ids above any loaded id, are added to the VIP data on first run, and
 * refresh their look whenever the order changes. Using the room, by the player or by a pet, loads
 * the facility's scene with the room id and pet uid.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class VIPRoomHandler : ChainableFacilityBaseHandler<VIPRoomHandler>
{
    public GameObject startPrefab;
    public GameObject endPrefab;
    int changeAppearanceTimeout = 0;

    protected VIPRoomHandler()
    {
        dataId = "roomid";
    }

    /// <summary>
    /// Shared by all rooms. LoadData raises it to the largest loaded id, so loading ids 3 and 7
    /// makes the next one 8.
    /// </summary>
    static int maxId = 0;

    protected override VIPRoomData VIPData
    {
        get
        {
            var singleton = PlayerDataManager.Instance;
            if (singleton == null)
                return null;
            var playerData = singleton.PlayerData;
            if (playerData == null)
                return null;
            return playerData.VIP;
        }
    }

    public override void Initialize(bool firstRun)
    {
        base.Initialize(firstRun);
        var data = VIPData;
        if (firstRun)
            data.Add(roomId, 4);
        data.OnOrderUpdated += ChangeAppearance;
        // Applies the current order immediately instead of waiting for the next update.
        ChangeAppearance();
    }

    protected override int GetNextId()
    {
        return ++maxId;
    }

    protected override void LoadData(JsonData data)
    {
        base.LoadData(data);
        maxId = Math.Max(maxId, roomId);
    }

    public override bool GetInteractionEnabled(int id)
    {
        return true;
    }

    protected void ChangeAppearance()
    {
        // Several order updates before the zero-delay timeout fires schedule only one refresh,
        // because the handle returns to 0 in the callback.
        if (changeAppearanceTimeout == 0)
            changeAppearanceTimeout = McScheduler.Instance.SetTimeout(TimeSpan.Zero, ChangeAppearanceDelayed, McScheduler.ScheduleFlags.None);
    }

    void ChangeAppearanceDelayed()
    {
        var data = VIPData;
        if (startPrefab)
            startPrefab.SetActive(parent.Quadrant >= 2 ? data.IsEnd(roomId) : data.IsStart(roomId));
        if (endPrefab)
            endPrefab.SetActive(parent.Quadrant >= 2 ? data.IsStart(roomId) : data.IsEnd(roomId));
        changeAppearanceTimeout = 0;
    }

    protected override bool Use()
    {
        OnSwitchScene(roomId, PlayerDataManager.Instance.PlayerData.CurrentPetID);
        return true;
    }

    public override void OnUse(DonkuCommonBehavior donku)
    {
        OnSwitchScene(roomId, donku.currentPet.UID);
    }

    public void OnSwitchScene(int roomId, int petId)
    {
        var parameters = new Dictionary<string, object> {
            { "roomid", roomId },
            { "petUid", petId }
        };
        // The scene receives the room id and pet uid under "roomid" and "petUid".
        SceneManager.Instance.replaceScene(facilityTemplate.SceneName, parameters);
    }

    public override void OnRemove()
    {
        base.OnRemove();
        var data = VIPData;
        // OnDestroy unsubscribes again with a null check; removing a handler that isn't subscribed
        // leaves the event unchanged.
        VIPData.OnOrderUpdated -= ChangeAppearance;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        var data = VIPData;
        if (data != null)
            data.OnOrderUpdated -= ChangeAppearance;
    }
}
