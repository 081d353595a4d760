/*
 * Manages a stack of page layers inside one canvas. updateUI loads each page prefab once per
 * resource path and caches it, then dismisses the top page and pushes the new page and its UI mode
 * onto two parallel stacks. changePage parents the page under this object, passes the data and
 * shows it. Back pops both stacks and shows the page below again. Input goes only to the top page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Donku.Quest.Controller;

public class DonkuUIController : FENSALIXScene
{
    DonkuUIController mDonkuUIController;

    Dictionary<string, DonkuSubLayer> loadedSubLayer = new Dictionary<string, DonkuSubLayer>();

    /// <summary>
    /// currentLayer and currentUIModes are pushed and popped together, so each depth in both stacks
    /// belongs to one page. Pages are cached per path, so the same instance can appear more than
    /// once.
    /// </summary>
    Stack<DonkuSubLayer> currentLayer = new Stack<DonkuSubLayer>();

    Stack<DonkuUIDef.UI_MODE> currentUIModes = new Stack<DonkuUIDef.UI_MODE>();

    private DonkuUIDef.UI_MODE currentUIMode = DonkuUIDef.UI_MODE.kNormal;

    public int Mode
    {
        get{
            throw new NotSupportedException();
        }
    }

    public DonkuUIController Instance
    {
        get
        {
            return this.mDonkuUIController;
        }

    }

    private void Awake()
    {
        base.Awake();
        this.mDonkuUIController = this;
        this.CanvasContainer = this.GetComponent<Canvas>(); 
    }

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
        if (data != null)
        {
            // After a pet purchase, this runs the quest check for the current pet and changes the
            // tip when the pet list holds exactly two entries.
            if (data.ContainsKey("buyOneFkingPet"))
            {
                QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.BuyEgg, PlayerDataManager.Instance.PlayerData.CurrentPet.UID, 12);
                if (PlayerDataManager.Instance.PlayerData.PetList.Count == 2)
                {
                    TipsMgr.instance.ChangeTipId(19);
                }
            }
            object a;
            // The shopPopup value is passed on unchanged under the key items to a custom ShopHUD.
            if (data.TryGetValue("shopPopup", out a))
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                d.Add("items",a);
                HUDController.createHUD(string.Empty, string.Empty, "ShopHUD",HUD.HUDType.kCustom,d).push();
            }
        }
    }

	// Use this for initialization
	void Start () {

	}

    public void setUIMode(DonkuUIDef.UI_MODE mode, Dictionary<string, object> data = null)
    {
        // The mode is stored even when updateUI does nothing for it.
        this.currentUIMode = mode;
        this.updateUI(this.currentUIMode, data);
    }

    public DonkuUIDef.UI_MODE CurrentUIMode
    {
        get
        {
            return this.currentUIMode;
        }
    }

    public void updateUI(DonkuUIDef.UI_MODE uimode, Dictionary<string, object> data = null)
    {
        // Only the listed modes load a page; any other mode leaves both stacks untouched.
        switch (uimode)
        {
            case DonkuUIDef.UI_MODE.kNormal:
            case DonkuUIDef.UI_MODE.kFeedPet:
            case DonkuUIDef.UI_MODE.kFarming:
            case DonkuUIDef.UI_MODE.kBathing:
            case DonkuUIDef.UI_MODE.kShakeMilk:
            case DonkuUIDef.UI_MODE.kFishing:
            case DonkuUIDef.UI_MODE.kGrowFarm:

                // The mode's integer value indexes UILayerResourcesPath, so each mode's path must
                // sit at that position.
                string path = DonkuUIDef.UILayerResourcesPath[(int)uimode];
                DonkuSubLayer subLayer = null;
                if (this.loadedSubLayer.ContainsKey(path))
                {
                    subLayer = this.loadedSubLayer[path];
                }
                else
                {
                    // The first use of a path instantiates and caches the prefab. Later visits
                    // reuse that same instance, which keeps its state and runs onSceneLoaded
                    // again.
                    subLayer = GameObject.Instantiate(Resources.Load<DonkuSubLayer>(path));
                    if (!this.loadedSubLayer.ContainsKey(path))
                    {
                        this.loadedSubLayer.Add(path, subLayer);
                    }
                }
                // The previous top page is dismissed but not popped, so Back can return to it.
                if (this.currentLayer.Count > 0)
                {
                    DonkuSubLayer currentSubLayer = this.currentLayer.Peek();
                    if (currentSubLayer != null)
                    {
                        currentSubLayer.dismiss();
                    }
                }
                this.currentLayer.Push(subLayer);
                this.currentUIModes.Push(uimode);

                this.changePage(subLayer, data);
                break;
        }
    }

    public void changePage(DonkuSubLayer layer, Dictionary<string, object> data = null)
    {
        // Each page shares this canvas and is parented with worldPositionStays false, which keeps
        // its local layout. onSceneLoaded runs before show, so the data is in place when the page
        // appears.
        layer.CanvasContainer = this.CanvasContainer;
        layer.setDonkuController(this);
        layer.rectTransform.SetParent(this.rectTransform, false);
        layer.onSceneLoaded(data);

        layer.show();
    }

    public override void DidReceivedInput(InputManager.InputControl control, Vector2 screenPos, Dictionary<string, object> data)
    {
        // Peek throws InvalidOperationException on an empty stack, so input must not arrive before
        // the first updateUI.
        DonkuSubLayer currentLayer = this.currentLayer.Peek();
        if (currentLayer)
        {
            currentLayer.DidReceivedInput(control, screenPos, data);
        }

    }

    private DonkuSubLayer popLayer()
    {
        DonkuSubLayer layerToPop = this.currentLayer.Pop();
        this.currentUIModes.Pop();
        layerToPop.dismiss();
        return layerToPop;
    }

    public void Back()
    {
        // At least two pages must be stacked; otherwise the Peek below throws. The page underneath
        // goes through changePage again with null data, so its onSceneLoaded and show run once
        // more.
        this.popLayer();

        DonkuSubLayer layerToDismiss = this.currentLayer.Peek();

        this.currentUIMode = this.currentUIModes.Peek();

        this.changePage(layerToDismiss, null);

    }

}
