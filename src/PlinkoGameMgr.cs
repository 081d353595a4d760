/*
 * Runs the Plinko round. Seven slots each hold a reward drawn at random from static data, limited
 * to entries whose ConditionMoney the player has already spent. A touch on a collider tagged
 * PlinkoDrop buys and drops a single reused egg, adding the cost to SpentMoney. OnTriggerSlot
 * grants that slot's reward, rerolls the slot after the board's flash and starts a three-second
 * timer, after which Update hides the egg and shows the drop hint again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlinkoGameMgr : MonoBehaviour {
    static PlinkoGameMgr _instance;
    [SerializeField] Transform rotateTarget;
    [SerializeField] GameObject eggPrefab;
    [SerializeField] PlinkoBoard board;
    [SerializeField] PlinkoUi ui;
    CapsuleCollider egg;
    InputManager inputMgr;
    float resetTime;
    int hitSlotIdx = -1;
    PlinkoStaticData[] currentSlotItem = new PlinkoStaticData[7];
    public static PlinkoGameMgr instance { get { return _instance; } }
    /// <summary>
    /// The cast to int truncates the float setting, and a missing PLINKO_COST key makes the
    /// dictionary indexer throw.
    /// </summary>
    public int Cost { get { return (int)GDSetting.datas["PLINKO_COST"]; } }
    public PlinkoStaticData[] CurrentSlotItem { get { return currentSlotItem; } }
    public bool CanDropEgg
    {
        get {
            // True before the first drop and whenever the egg is inactive, which keeps at most one
            // egg in play.
            if (egg && egg.gameObject.activeInHierarchy) return false;
            else return true;
        }
    }

    int SpentMoney
    {
        get { return PlayerDataManager.Instance.ExtraPlayerData.SpentPlinko; }
        set { PlayerDataManager.Instance.ExtraPlayerData.SpentPlinko = value; }
    }
    void Awake()
    {
        _instance = this;
        Init();
    }

    // Use this for initialization
    void Start()
    {
        inputMgr = GetComponent<InputManager>();
        inputMgr.DidReceiveInputControl += InputMgr_DidReceiveInputControl;
    }

    void Init()
    {
        InitData();
    }

    void InitData()
    {
        for (int i = 0; i < currentSlotItem.Length; ++i)
            SetRandomData(i);
    }
    void SetRandomData(int slotIdx)
    {
        var data = StaticDataManager.Instance.GetPlinkoDataBySlotId(slotIdx + 1);
        data = FilterData(data);
        // At least one entry must pass the filter: Random.Range with int bounds excludes the max,
        // so Count 3 picks 0 to 2, and an empty list makes data[0] throw.
        currentSlotItem[slotIdx] = data[UnityEngine.Random.Range(0, data.Count)];
    }
    List<PlinkoStaticData> FilterData(List<PlinkoStaticData> data)
    {

        List<PlinkoStaticData> ret = new List<PlinkoStaticData>();
        foreach (var item in data)
        {
            if (SpentMoney >= item.ConditionMoney)
            {
                ret.Add(item);
            }
        }
        return ret;

    }
    void InputMgr_DidReceiveInputControl(InputManager.InputControl control, Vector2 screenpos, Dictionary<string, object> data)
    {
        switch (control)
        {
            case InputManager.InputControl.kInputTouchDown:
                {
                    var r = Camera.main.ScreenPointToRay(screenpos);
                    RaycastHit hit;
                    if (Physics.Raycast(r, out hit))
                    {
                        // The tag is checked before BuyEgg, so money is only charged for touches
                        // on the drop area.
                        if (hit.collider && hit.collider.tag.Equals("PlinkoDrop") && BuyEgg())
                        {
                            // The helper's depth only affects x and y here, because DropEgg fixes
                            // z at -0.5.
                            DropEgg(Helper.ScreenToWorldPoint(Camera.main, screenpos, -transform.position.z - 0.5f));
                        }
                    }
                    break;
                }
        }
    }
    void Reset()
    {
        hitSlotIdx = -1;
        egg.gameObject.SetActive(false);
        ui.ActiveDropHint(true);
    }

    public void DropEgg(Vector3 worldPos)
    {
        if (!egg)
        {
            GameObject instance = Instantiate(eggPrefab);
            egg = instance.GetComponent<CapsuleCollider>();
        }
        // Each drop gets a new random bounciness between 0.5 and 1, so the egg's path differs from
        // drop to drop.
        egg.material.bounciness = Random.Range(0.5f, 1f);
        egg.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        egg.transform.position = new Vector3(worldPos.x, worldPos.y, -0.5f);
        egg.gameObject.SetActive(true);
        ui.ActiveDropHint(false);
    }

    bool BuyEgg()
    {
        if (PlayerDataManager.Instance.PlayerData.CheckPurchaseItem(McDef.ItemType.kSpecialMoney, Cost) && CanDropEgg)
        {
            PlayerDataManager.Instance.PlayerData.Money -= Cost;
            SpentMoney += Cost;
            return true;
        }
        return false;
    }

    void GetReward(int slotIdx)
    {
        PlayerInventory.Instance.AddItem(currentSlotItem[slotIdx].ItemId, currentSlotItem[slotIdx].Count);
        // A reward with a ConditionMoney above zero clears SpentMoney, so such entries fall out of
        // the filter until enough is spent again; the reroll in OnTriggerSlot runs after this and
        // sees the cleared amount.
        if (currentSlotItem[slotIdx].ConditionMoney > 0) SpentMoney = 0;
    }

    public void OnTriggerSlot(int idx)
    {
        McAppController.instance.SEManager.PlaySE("mission_complete", false);
        hitSlotIdx = idx;
        GetReward(idx);
        board.PlayFinishAnim(() =>
        {
            SetRandomData(idx);
            board.SetSlotIcon(idx, currentSlotItem[idx].ItemId, currentSlotItem[idx].Count);
            board.PlayGetParticle(idx);
        });
    }

	// Update is called once per frame
	void Update () {
        // The timer only runs after a slot hit, and Reset sets hitSlotIdx back to -1 to stop it.
        if(hitSlotIdx != -1)
        {
            resetTime += Time.deltaTime;
            if(resetTime > 3)
            {
                Reset();
                resetTime = 0;
            }
        }
	}

    void OnDestroy()
    {
        inputMgr.DidReceiveInputControl -= InputMgr_DidReceiveInputControl;
    }
}
