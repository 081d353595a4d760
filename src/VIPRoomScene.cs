/*
 * Builds a row of room segments for one VIP room from the player's stored slot contents, one
 * segment per slotsPerRoom slots. Each segment gets random props and a minimap entry. Update then
 * keeps the camera inside the row and mirrors its position and heading on the minimap indicator.
 * Take asks, through confirmation HUDs, whether to bring the scene's pet into the room or exchange
 * it with a stored pet, and on confirmation replaces the scene with MainGameScene. onSceneLoaded
 * must receive "roomid" and "petUid" as boxed ints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VIPRoomScene : FENSALIXScene
{
    public GameObject partA;
    public GameObject partB;
    public GameObject partC;
    public GameObject partD;
    public Transform partsParent;

    private UICustomButtonBase btnBack;
    private UICustomButtonBase btnEnter;
    
    [SerializeField]
    private Vector3 camOpenningPos;

    [SerializeField]
    private Vector3 camEndPos;
    
    [SerializeField]
    private List<Transform> props;

    /// <summary>
    /// Returned by GetRoomContents and used to place the camera when the scene loads.
    /// </summary>
    [HideInInspector]
    public int slotIndex;
    [HideInInspector]
    public int[] slotContent;

    public int roomId;
    public int petUid;

    /// <summary>
    /// Number of slotContent entries per segment; the segment count is slotContent.Length divided
    /// by this.
    /// </summary>
    public int slotsPerRoom = 4;

    public Camera camera;
    private InfRoomController infRoomCtrl;

    /// <summary>
    /// Spacing of segments along z, also used for the camera limits in Update.
    /// </summary>
    public float roomSize;

    private bool initialized;
    private bool isEndOpenning;
    /// <summary>
    /// Set when any spawned segment reports free slots; Take refuses to bring a pet in without one.
    /// </summary>
    private bool hasFreeSlots;

    [SerializeField]
    private ScrollRect minimap;

    /// <summary>
    /// Scale and offset map the camera's world x/z to the indicator's position on the minimap.
    /// </summary>
    [SerializeField]
    private Vector2 minimapCameraScale = new Vector2(10f, 10f);
    [SerializeField]
    private Vector2 minimapCameraOffset = new Vector2(0f, 0f);

    [SerializeField]
    private GameObject minimapTemplate;
    
    [SerializeField]
    private RectTransform minimapCameraIndicator;

    public override void Awake()
    {
        initialized = false;

        btnBack = GetComp<UICustomButtonBase>("BtnBack");

        btnBack.SetOnClickCallback(() =>
        {
            SceneManager.Instance.backScene();
        });

        btnEnter = GetComp<UICustomButtonBase>("BtnEnter");

        // Enter passes null, which Take treats as bringing the scene's own pet into the room.
        btnEnter.SetOnClickCallback(() =>
        {
            Take(null);
        });

        // The camera field must be assigned before Awake, since its InfRoomController is fetched
        // here.
        infRoomCtrl = camera.GetComponent<InfRoomController>();
        
        base.Awake();
    }
    
    public override void Start()
    {
        base.Start();
    }

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
        // The unboxing cast throws unless the value is a boxed int.
        roomId = (int)data["roomid"];
        hasFreeSlots = false;

        // 获取当前房间的摆放状态
        slotIndex = PlayerDataManager.Instance.PlayerData.VIP.GetRoomContents(roomId, out slotContent);
        // Integer division: 10 slots with 4 per room gives 2 segments, and fewer than 4 slots
        // gives none, so nothing is spawned.
        int roomCount = slotContent.Length / slotsPerRoom;

        // One segment uses partA. Longer rows use partB first, partD last and partC in between,
        // for example 3 segments become B, C, D. Only partA and partD get isStart true.
        if (roomCount == 1)
        {
            SpawnRoom(partA, 0, true);
        }
        else
        {
            for (int i = 0; i < roomCount; i++)
            {
                if (i == 0)
                {
                    SpawnRoom(partB, 0, false);
                }
                else if (i == roomCount - 1)
                {
                    SpawnRoom(partD, i, true);
                }
                else
                {
                    SpawnRoom(partC, i, false);
                }
            }
        }

        // z is slotIndex times the segment count, not times roomSize: slotIndex 1 with 3 segments
        // gives z = 3.
        camera.transform.localPosition = new Vector3(0f, 0f, slotIndex * roomCount);

        initialized = true;
        
        Debug.Log(string.Join(", ", Array.ConvertAll(slotContent, Convert.ToString)));
        
        // Read after initialized is set, so a missing "petUid" throws with Update already active.
        petUid = (int)data["petUid"];
    }

    private void Update()
    {
        // Skips until onSceneLoaded has set initialized, or isEndOpenning is set.
        if (!initialized && !isEndOpenning)
        {
            return;
        }

        Vector3 camTransform = camera.transform.position;

        // Limits run from half a room before the first segment to half a room past the last:
        // roomSize 10 with 3 segments gives -5 to 25. The check uses the actual camera position,
        // but the correction moves the controller's target, leaving 0.1 of margin inside the
        // limit.
        float camMin = - 0.5f * roomSize;

        if (camTransform.z < camMin)
        {
            camTransform = infRoomCtrl.TargetPosition;
            camTransform.z = camMin + 0.1f;
            infRoomCtrl.TargetPosition = camTransform;
        }

        // Uses the same integer division as onSceneLoaded, so the limits match the spawned
        // segments.
        float camMax = ((slotContent.Length / slotsPerRoom) - 0.5f) * roomSize;

        if (camTransform.z > camMax)
        {
            camTransform = infRoomCtrl.TargetPosition;
            camTransform.z = camMax - 0.1f;
            infRoomCtrl.TargetPosition = camTransform;
        }

        Vector2 miniMapPos = Vector2.Scale(VectorMapper.FromXZ(camTransform), minimapCameraScale) + minimapCameraOffset;

        // Scaling by Vector3.forward zeroes x and y, so the indicator keeps its own z and takes
        // the minimap x/y.
        minimapCameraIndicator.localPosition = Vector3.Scale(minimapCameraIndicator.localPosition, Vector3.forward) + (Vector3)miniMapPos;
        // Turns the indicator so its up axis follows the camera's heading flattened onto x/z.
        minimapCameraIndicator.localRotation = Quaternion.LookRotation(Vector3.forward, VectorMapper.FromXZ(camera.transform.forward).normalized);
    }
    
    private void SpawnRoom( GameObject prefab, int roomIndex, bool isStart)
    {
        var partGo = GameObject.Instantiate(prefab);
        Transform partTransform = partGo.transform;
        
        // Parented without keeping world position; only z is then overridden to roomSize times
        // roomIndex.
        partTransform.SetParent(partsParent, false);
        
        Vector3 position = partTransform.position;
        position.z = roomSize * roomIndex;
        partTransform.position = position;

        partGo.SetActive(true);

        VIPRoomSlot slot = partGo.GetComponent<VIPRoomSlot>();

        // CreateContents is a lazy iterator, so props are instantiated only as slot.Init
        // enumerates it, once per locator.
        slot.Init(this, slotContent, roomIndex, CreateContents(slot.slotsTransform));
        
        // Minimap Part
        var miniPartGo = GameObject.Instantiate(minimapTemplate);
        RectTransform miniPartTransform = miniPartGo.GetComponent<RectTransform>();
        
        miniPartTransform.SetParent(minimap.content, false);
        // Each new entry goes first, so minimap entries end up in reverse spawn order.
        miniPartTransform.SetAsFirstSibling();

        VIPMiniMapEntry miniPart = miniPartGo.GetComponent<VIPMiniMapEntry>();
        
        miniPart.Init(this, slotContent, roomIndex, isStart);

        if (slot.FreeSlots > 0)
        {
            hasFreeSlots = true;
        }
    }

    private IEnumerable<VIPRoomSlotContent> CreateContents(Transform[] locators)
    {
        foreach (Transform locator in locators)
        {
            // The integer Random.Range excludes its upper bound, so any prop can be picked; an
            // empty props list makes the index fail.
            Transform content = GameObject.Instantiate(props[UnityEngine.Random.Range(0, props.Count)]);
            content.SetParent(locator, false);
            
            yield return content.GetComponent<VIPRoomSlotContent>();
        }
    }

    /// <summary>
    /// With null, the scene's pet can go into the room only if a segment has a free slot and the
    /// player keeps at least one other active pet. With a stored pet, the HUD offers an exchange,
    /// plus bringing that pet out when the player has a free active slot. Each confirmation leads
    /// to MainGameScene.
    /// </summary>
    public void Take(McPet pet)
    {
        PlayerData playerData = PlayerDataManager.Instance.PlayerData;
        McPet currentPet = playerData.GetPetByID(petUid);

        if (pet == null)
        {
            if (!hasFreeSlots)
            {
                HUDController.createHUD(String.Empty, LanguageMgr.getText("common/alert/122"),
                        HUD.HUDType.kConfirm)
                    .push(true);

                return;
            }

            // With one active pet or none, archiving is refused.
            if (playerData.ActivePetList.Count() <= 1)
            {
                HUDController.createHUD(String.Empty, LanguageMgr.getText("common/alert/145"), HUD.HUDType.kConfirm)
                    .push(true);

                return;
            }

            HUD nohud = HUDController.createHUD(String.Empty, LanguageMgr.getText("common/dormitory/bringin"),
                    HUD.HUDType.kTrueFalse);
            
            // Button 1 archives the current pet into this room; any other button only closes the
            // dialog.
            nohud.OnAlertButtonDidClickEvent += (HUD _hud, int button) =>
            {
                switch (button)
                {
                    case 1:
                        currentPet.Archive(roomId);
                        break;
                    default:
                        nohud.dismiss();
                        return;
                }

                SceneManager.Instance.replaceScene("MainGameScene");
            };
        }
        else if (playerData.HasFreeActiveSlots())
        {
            // A free active slot lets the stored pet come out without an exchange: button 1
            // exchanges, button 0 unarchives the stored pet and any other button closes the
            // dialog.
            string content = string.Format("{0}\n{1}", LanguageMgr.getText("common/dormitory/exchange"), LanguageMgr.getText("common/dormitory/exchange2"));
            object[] additionParams =
                {
                    "noText", LanguageMgr.getText("common/dormitory/bring_btn"), "yesText",
                    LanguageMgr.getText("common/dormitory/exchange_btn")
                };

            Dictionary<string, object> parameters = Utils.dictionaryWithKeyValues(additionParams);

            HUD hud = HUDController.createHUD(String.Empty, content, HUD.HUDType.kTrueFalseClose, parameters);

            hud.OnAlertButtonDidClickEvent += (HUD _hud, int button) =>
            {
                Debug.Log("Button = " + button);
                
                switch (button)
                {
                    case 1:
                        // A sleeping or exercising current pet blocks the exchange; the notice is
                        // shown and the dialog stays open.
                        if (currentPet.IsSleeped || currentPet.ExerciseId > 0)
                        {
                            NotificationHelper.Instance.notice("Event/BusyPetEvent");
                            return;
                        }
                        currentPet.Exchange(pet);
                        break;
                    case 0:
                        pet.Unarchive();
                        break;
                    default:
                        hud.dismiss();
                        return;
                }
                
                SceneManager.Instance.replaceScene("MainGameScene");
            };
        }
        else
        {
            // Without a free active slot, only the exchange is offered, with the same busy-pet
            // check as above.
            HUD exchangeHud = HUDController.createHUD(string.Empty,
                LanguageMgr.getText("common/dormitory/exchange"),
                HUD.HUDType.kTrueFalse);

            exchangeHud.OnAlertButtonDidClickEvent += (HUD _hud, int button) =>
            {
                switch (button)
                {
                    case 1:
                        if (currentPet.IsSleeped || currentPet.ExerciseId > 0)
                        {
                            NotificationHelper.Instance.notice("Event/BusyPetEvent");
                            return;
                        }
                        currentPet.Exchange(pet);
                        break;
                    default:
                        exchangeHud.dismiss();
                        return;
                }

                SceneManager.Instance.replaceScene("MainGameScene");
            };
        }
    }
}
