using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Puts each sleeping pet into a free slot and removes pets that wake up. It returns to the main
/// scene as soon as no pet sleeps, unless the awake current pet is in the bath.
/// </summary>
public class BedRoomScene : MonoBehaviour
{
    [SerializeField] private UICustomButtonBase backButton;
    [SerializeField] private Transform[] slots;
    [SerializeField] private Transform loc_bath = null;
    private RuntimeDonku curPet = null;
    // 아직 배치되지 않은 슬롯 리스트
    private readonly HashSet<Transform> freeSlots = new HashSet<Transform>();
    // 이미 배정된 슬롯 리스트
    private readonly HashSet<Transform> inUseSlots = new HashSet<Transform>();
    // 잠자는 펫들을 관리하는 딕셔너리
    private readonly Dictionary<McPet, RuntimeDonku> donkuMap = new Dictionary<McPet, RuntimeDonku>();
    // 잠에서 깨우때 사라지는 펫들을 임시로 모아두는 리스트
    // 실제로 해당 요소들만 제거하기 때문에 문제소지는 없겠으나,  ReSharper를 대응하기 위해 new List를 매번 생성하는 것이 아니라 멤버로 잡아서 수행.
    private readonly List<GameObject> removingDonkuList = new List<GameObject>();
    [SerializeField] BathLayer bathLayer = null;
    [SerializeField] InputManager inputMgr = null;

    public void Awake()
    {
        // Every slot starts free, so slots must be assigned before Awake runs.
        freeSlots.UnionWith(slots);
        inputMgr.DidReceiveInputControl += new DidReceivedInput(bathLayer.DidReceivedInput);
    }

    public void Start()
    {
        var playerData = PlayerDataManager.Instance.PlayerData;
        foreach (var pet in playerData.PetList)
        {
            // 펫의 상태가 바뀌는건 펫매니저 통해서 하기때문에, OnAwake에 콜백을 연결시킨다.
            pet.OnAwake += UpdateState;
        }

        McPet pet2 = PlayerDataManager.Instance.PlayerData.CurrentPet;
        if (pet2 != null)
        {
            // The current pet goes to the bath only while awake and with no exercise set
            // (ExerciseId <= 0).
            if (pet2.IsSleeped == false && pet2.ExerciseId <= 0)
            {
                curPet = DonkuFactory.createDonku(pet2, true);
                curPet.gameObject.transform.SetParent(loc_bath, false);
                bathLayer.donku = curPet;
            }
        }
        //처음 한번 실행해준다. (펫의 상태가 바뀔때 실행됨으로 초기상태를 위해 요 코드 필요함)
        UpdateState(null);

        backButton.SetOnClickCallback(Back);
        McAppController.instance.BGMManager.LoopBGMSimple(0);
    }
    
    private void OnDestroy()
    {
        // A new delegate with the same target and method compares equal, so this removes the
        // handler added in Awake.
        inputMgr.DidReceiveInputControl -= new DidReceivedInput(bathLayer.DidReceivedInput);
        var playerData = PlayerDataManager.Instance.PlayerData;
        foreach (var pet in playerData.PetList)
        {
            pet.OnAwake -= UpdateState;
        }
    }

    public void Back()
    {
        SceneManager.Instance.replaceScene("MainGameScene");
    }
    
    /// <summary> 
    /// Mcpet의 상태가 바뀌었을 때 호출됨.
    /// 잠자고 있는 펫의 상황에 따라 화면에 펫블럭을 추가하거나 제거함.
    /// </summary>
    private void UpdateState(McPet unused)
    {
        var containsSingingDonku = false;
        var petLevelMax = (int) GDSetting.datas["DONKU_LEVEL_MAX"];

        var playerData = PlayerDataManager.Instance;

        // Without a profile no pet counts as sleeping, so the scene leaves through Back.
        if (playerData != null && playerData.hasPlayerProfile)
        {
            var petList = playerData.PlayerData.PetList;
            foreach (var item in petList)
            {
                if (item.IsSleeped)
                {
                    // The guard keeps repeated updates from creating a second object for the same
                    // sleeping pet.
                    if (donkuMap.ContainsKey(item) == false)
                    {
                        donkuMap.Add(item, CreateDonku(item));
                    }

                    containsSingingDonku = true;
                }
                else
                {
                    RuntimeDonku currentDonku;
                    if (donkuMap.TryGetValue(item, out currentDonku))
                    {
                        currentDonku.animatorController.SetAnimatorConditionBool("isSleeping", false);
                        donkuMap.Remove(item);
                        removingDonkuList.Add(currentDonku.gameObject);
                    }
                }
            }
        }

        // This also runs on the first call from Start, so the scene closes right away when no pet
        // sleeps and none is in the bath.
        if (!containsSingingDonku && curPet == null)
        {
            Back();
        }
        else if (removingDonkuList.Count > 0)
        {
            foreach (var item in removingDonkuList)
            {
                var go = item;
                // Removal waits 3 seconds so the wake-up animation can play. The true flag ignores
                // Time.timeScale.
                DOVirtual.DelayedCall(3, () => { RemoveDonku(go); }, true);
            }
        }

        // Each delayed callback holds its own object, so clearing the shared list here is fine.
        removingDonkuList.Clear();
    }

    private RuntimeDonku CreateDonku(McPet pet)
    {
        var donku = DonkuFactory.createDonku(pet, false);
        donku.gameObject.transform.SetParent(gameObject.transform, false);

        // With no free slot, the pet stays parented to the scene root and takes no slot.
        Transform freeSlot = freeSlots.FirstOrDefault();

        if (freeSlot)
        {
            donku.transform.SetParent(freeSlot, false);
            freeSlots.Remove(freeSlot);
            inUseSlots.Add(freeSlot);
        }

        donku.animatorController.SetAnimatorConditionBool("isSleeping", true);

        return donku;
    }

    private void RemoveDonku(GameObject go)
    {
        var inUseTransform = go.transform.parent;

        // A pet without a slot has the scene as its parent; Remove then returns false and
        // freeSlots stays unchanged.
        if (inUseSlots.Remove(inUseTransform))
            freeSlots.Add(inUseTransform);

        Destroy(go);
    }
}
