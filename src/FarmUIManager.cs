/*
 * UI sub-layer for the selected farm item, with rotate, remove and deselect buttons, the item's
 * localized name and interaction buttons. It listens to FarmManager's drag, apply-state and
 * selection events and to scheduler firings, and toggles the placement grid and button states in
 * response. Button handlers call into FarmManager and then close the layer with back(). Listeners
 * added in Awake are removed in OnDestroy.
 */
using Builder;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

class FarmUIManager : DonkuSubLayer
{
    FarmManager farmManager;
    [SerializeField] RectTransform panel;
    [SerializeField] UICustomButtonBase rotateButton;
    [SerializeField] UICustomButtonBase removeButton;
    [SerializeField] UICustomButtonBase deselectButton;
    [SerializeField] GameObject buttonPrefab;
    [SerializeField] Text displayName;

    /// <summary>
    /// Remembered so the delayed scheduler refresh reuses the last requested visibility.
    /// </summary>
    bool interactiveButtonVisible;

    readonly List<UICustomButtonBase> interactiveButtons = new List<UICustomButtonBase>();
    readonly Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();

    public override void Awake()
    {
        base.Awake();
        farmManager = GameWorld.Instance.farm;
        farmManager.OnStartDragged.AddListener(StartDragged);
        farmManager.OnEndDragged.AddListener(EndDragged);
        farmManager.OnCanApplyChanged.AddListener(CanApplyChanged);
        farmManager.OnSelectedItemChanged.AddListener(SelectItemChanged);
        rotateButton.SetOnClickCallback(RotateButtonClick);
        removeButton.SetOnClickCallback(RemoveButtonClick);
        deselectButton.SetOnClickCallback(DeselectButtonClick);
        McScheduler.Instance.OnScheduleFired += ScheduledEvent;
    }

    public override void show()
    {
        base.show();
        if (farmManager.SelectedInstance)
            UpdateInteractiveButtons(farmManager.SelectedInstance, true, true);
        // Selection events are ignored while hidden, so showing replays the current selection.
        SelectItemChanged(farmManager.SelectedItemId);
    }

    void OnDestroy()
    {
        if (farmManager != null)
        {
            farmManager.OnStartDragged.RemoveListener(StartDragged);
            farmManager.OnEndDragged.RemoveListener(EndDragged);
            farmManager.OnCanApplyChanged.RemoveListener(CanApplyChanged);
            farmManager.OnSelectedItemChanged.RemoveListener(SelectItemChanged);
        }
        var mcScheduler = McScheduler.Instance;
        if (mcScheduler != null)
            mcScheduler.OnScheduleFired -= ScheduledEvent;
    }

    void SelectItemChanged(int index)
    {
        if (!isActiveAndEnabled)
            return;
        if(farmManager.SelectedInstance)
        {
            // Rotate shows only for draggable items. Remove shows for removable items or in create
            // mode.
            rotateButton.gameObject.SetActive(farmManager.SelectedInstance.Draggable);
            removeButton.gameObject.SetActive(farmManager.SelectedInstance.Removable || farmManager.CreateMode);
        }
        // The interaction buttons are visible whenever any index of 0 or more is selected.
        UpdateInteractiveButtons(farmManager.SelectedInstance, index >= 0);
        ItemData item = null;
        if(farmManager.SelectedInstance)
        {
            item = StaticDataManager.Instance.GetItemData(farmManager.SelectedInstance.Template.Id);
        }
        // The name is looked up under "common/item/" plus the item ID and is empty when nothing is
        // selected.
        displayName.text = item != null ? LanguageMgr.getText("common/item/" + item.ID) : string.Empty;
        deselectButton.enabled = true;
    }

    /// <summary>
    /// Records the requested visibility and, when hidden, deactivates every button in
    /// interactiveButtons.
    /// </summary>
    void UpdateInteractiveButtons(FarmItemInstance selectedInstance, bool visible, bool enabled = true)
    {
        interactiveButtonVisible = visible;
        if(!visible)
        {
            foreach (var button in interactiveButtons)
                button.gameObject.SetActive(false);
            return;
        }
    }

    static Sprite GetSprite(string spritePath)
    {
        // The prefixes choose the source. "@ccsprite=" (10 characters) names a CCSpriteController
        // sprite, "@icon=" (6 characters) gives a Resources path, and "@icon=ui/star" loads
        // "ui/star". Any other path gives null.
        if (spritePath.StartsWith("@ccsprite="))
            return CCSpriteController.Instance.getSpriteByName(spritePath.Substring(10));
        else if (spritePath.StartsWith("@icon="))
            return Resources.Load<Sprite>(spritePath.Substring(6));
        return null;
    }

    void UpdateButtonInteract(bool enabled)
    {
        if (farmManager.SelectedInstance)
        {
            UpdateInteractiveButtons(farmManager.SelectedInstance, true, enabled);
        }
    }
    #region Farm Events
    void StartDragged()
    {
        // The grid shows during a drag, and the buttons stay non-interactive until the drop.
        farmManager.Grid.gameObject.SetActive(true);
        UpdateButtonInteract(false);
    }

    void EndDragged()
    {
        farmManager.Grid.gameObject.SetActive(false);
        UpdateButtonInteract(true);
    }

    void CanApplyChanged()
    {
        // Deselect can only be clicked while the current placement can be applied.
        deselectButton.enabled = farmManager.CanApply;
        UpdateButtonInteract(farmManager.CanApply);
    }

    void RemoveButtonClick()
    {
        farmManager.Grid.gameObject.SetActive(false);
        farmManager.Remove();
        back();
    }

    void RotateButtonClick()
    {
        // Rotates one step from the moving state and commits only if the new placement is valid.
        farmManager.Move();
        farmManager.RotateRelative(1);
        if (farmManager.CanApply)
            farmManager.Apply();
    }

    void DeselectButtonClick()
    {
        // With an item selected, deselecting first commits its placement; an invalid placement
        // blocks deselecting entirely.
        if(farmManager.SelectedItemId >= 0)
        {
            if (!farmManager.CanApply)
                return;
            farmManager.Apply(true);
        }
        farmManager.SelectItem(-1);
        back();
    }

    void OnInteractiveButtonClick(int id)
    {
        back();
        // The instance is captured before clearing the selection, because SelectItem(-1) changes
        // SelectedInstance.
        var instance = farmManager.SelectedInstance;
        farmManager.SelectItem(-1);
        if (instance != null)
            instance.Interact(id);
    }

    void ScheduledEvent(int id)
    {
        // Refreshes 0.1 seconds after any scheduler firing, and only if the buttons are still
        // shown and the layer is active.
        DOVirtual.DelayedCall(0.1f, () =>
        {
            if (interactiveButtonVisible && isActiveAndEnabled)
                UpdateInteractiveButtons(farmManager.SelectedInstance, interactiveButtonVisible);
        });
    }
    #endregion
}
