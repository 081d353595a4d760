/*
 * Displays the seven Plinko slots. Awake looks up each slot's image and count text by child path,
 * Start fills them from PlinkoGameMgr.CurrentSlotItem, and the manager later calls SetSlotIcon,
 * PlayGetParticle and PlayFinishAnim when a slot is hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class PlinkoBoard : MonoBehaviour
{
    public delegate void OnFinishAnimEnd();
    [SerializeField] ParticleSystem getParticle;
    [SerializeField] List<Material> matColors = new List<Material>();
    List<Image> matSlots = new List<Image>();
    List<Text> txtSlots = new List<Text>();
    void Awake()
    {
        for (int i = 0; i < 7; ++i)
        {
            matSlots.Add(this.transform.GetComp<Image>(string.Format("slots/Canvas/Image{0}", i)));
            txtSlots.Add(this.transform.GetComp<Text>(string.Format("slots/Canvas/Image{0}/Text", i)));
        }
    }
    // Use this for initialization
    void Start()
    {
        InitSlot();
    }

    void InitSlot()
    {
        foreach (var item in PlinkoGameMgr.instance.CurrentSlotItem)
        {
            // SlotId is 1-based in the data, hence the -1 to reach list indices 0 to 6; every slot
            // must already be filled by the manager's Awake.
            SetSlotIcon(item.SlotId - 1, item.ItemId, item.Count);
        }
    }
    public void SetSlotIcon(int idx, int itemId, int count)
    {
        matSlots[idx].sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(itemId));
        txtSlots[idx].text = count.ToString();
    }

    public void PlayGetParticle(int idx)
    {
        // Only x follows the slot; the particle's height and depth stay where they are.
        getParticle.transform.localPosition = new Vector3(matSlots[idx].transform.localPosition.x, getParticle.transform.localPosition.y, getParticle.transform.localPosition.z);
        getParticle.Play();
    }
    public void PlayFinishAnim(OnFinishAnimEnd callback = null)
    {
        // Tweens emission brightness from 0.01 to 0.5 over 0.3 s and restarts it 6 times, about
        // 1.8 s of flashing, then sets it back to 0.01 and invokes callback.
        DOTween.To((float f) =>
        {
            foreach (var mat in matColors)
            {
                mat.SetColor("_EmissionColor", new Color(f, f, f));
            }
        }, 0.01f, 0.5f, 0.3f).SetLoops(6).OnComplete(() =>
        {
            foreach (var mat in matColors)
            {
                mat.SetColor("_EmissionColor", new Color(0.01f, 0.01f, 0.01f));
            }
            if (callback != null) callback();
        }
        );

    }

    // Update is called once per frame
    void Update()
    {

    }
}
