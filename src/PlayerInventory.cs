/*
 * Keeps the player's item stacks as a lazily created singleton, indexed twice: by item id in
 * itemInstances and by category in categorizedItems, whose sets hold the same ItemInstance
 * objects. AddItem changes quantities: some fixed ids are routed to money, gems, water or
 * current-pet stats on PlayerData instead of being stored, pet-model items switch to EggScene or
 * show a full-slots alert, and other ids adjust their stack, keep both indexes in step and raise
 * onItemUpdate. Counting and enumeration read those indexes and skip empty stacks.
 */
using Global;
using System;
using System.Collections;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerInventory : IEnumerable<KeyValuePair<ItemData, ItemInstance>>
{
    private const int ITEM_MILK = 76;
    /// <summary>
    /// Shop menu field id passed as the shopPopup parameter when the pet-model alert is answered.
    /// </summary>
    private const int NUTSTORE_MENU_FIELD_POINT = 904;

    private static PlayerInventory instance;
    /// <summary>
    /// Stacks keyed by item id; a stack whose quantity reaches 0 is removed.
    /// </summary>
    private readonly Dictionary<int, ItemInstance> itemInstances = new Dictionary<int, ItemInstance>();
    /// <summary>
    /// Category id to the stacks above 0 in it; an emptied category is removed, so lookups treat it
    /// as absent.
    /// </summary>
    private readonly Dictionary<int, HashSet<ItemInstance>> categorizedItems = new Dictionary<int, HashSet<ItemInstance>>();
    /// <summary>
    /// Raised by AddItem with category, item id and new quantity, including 0 when a stack is
    /// removed; not raised for ids routed to PlayerData, for pet models, or when AddItem throws.
    /// </summary>
    public event ItemUpdateCallback onItemUpdate;
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    public static PlayerInventory Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerInventory();
            }

            return instance;
        }
    }

    /// <summary>
    /// Total units across all stacks, while SlotsCount counts stacks above 0: 3 of one item and 2
    /// of another give Count 5 and SlotsCount 2.
    /// </summary>
    public int Count
    {
        get
        {
            int count = 0;

            foreach (KeyValuePair<int, ItemInstance> pair in itemInstances)
            {
                count += pair.Value.quantity;
            }

            return count;
        }
    }

    public int GetCount(int category)
    {
        HashSet<ItemInstance> set;
        if (!categorizedItems.TryGetValue(category, out set)) { return 0; }

        int count = 0;
        foreach (ItemInstance instance in set)
        {
            count += instance.quantity;
        }
        return count;
    }

    public int SlotsCount
    {
        get
        {
            int count = 0;

            foreach (KeyValuePair<int, ItemInstance> pair in itemInstances)
            {
                if (pair.Value.quantity > 0) { count++; }
            }

            return count;
        }
    }

    public int GetSlotsCount(int category)
    {
        HashSet<ItemInstance> set;
        if (!categorizedItems.TryGetValue(category, out set)) { return 0; }

        int count = 0;
        foreach (ItemInstance instance in set)
        {
            if (instance.quantity > 0) count++;
        }
        return count;
    }

    /// <summary>
    /// Adds quantity (negative to remove) of an item id; returns false only for a pet-model item
    /// when no pet slot is free, and throws InvalidOperationException when money, gems or a stack
    /// would drop below zero.
    /// </summary>
    public bool AddItem(int item, int quantity)
    {
        Debug.LogFormat("Add item {0}x{1}", item, quantity);

        ItemData itemData = StaticDataManager.Instance.GetItemData(item);
        switch (item)
        {
            //money
            case 82:
                {
                    PlayerData playerData = PlayerDataManager.Instance.PlayerData;
                    // A negative quantity is spending: quantity -50 checks that 50 is affordable
                    // before Money changes.
                    if (quantity < 0 && playerData.checkEnoughMoney(-quantity) == false)
                        throw new InvalidOperationException("No enough money!");

                    playerData.Money += quantity;
                }
                return true;
            //gem
            case 117:
                {
                    PlayerData playerData = PlayerDataManager.Instance.PlayerData;
                    if (quantity < 0 && playerData.checkEnoughGem(-quantity) == false)
                        throw new InvalidOperationException("No enough gems!");

                    playerData.Gems += quantity;
                }
                return true;
            //water
            case 89:
                {
                    PlayerData playerData = PlayerDataManager.Instance.PlayerData;
                    // Water has no balance check, so negative amounts are applied as given.
                    playerData.Water += quantity;
                }
                return true;
            //pet stat - creativity
            case 83:
                PlayerDataManager.Instance.PlayerData.CurrentPet.Creativity += quantity;
                return true;
            //pet stat - leadership
            case 84:
                PlayerDataManager.Instance.PlayerData.CurrentPet.Leadership += quantity;
                return true;
            //pet stat - Sociability
            case 85:
                PlayerDataManager.Instance.PlayerData.CurrentPet.Sociability += quantity;
                return true;
            //pet stat - Kindness
            case 86:
                PlayerDataManager.Instance.PlayerData.CurrentPet.Kindness += quantity;
                return true;
            //pet stat - Endurance
            case 87:
                PlayerDataManager.Instance.PlayerData.CurrentPet.Endurance += quantity;
                return true;

            //pet stat - XP
            case 88:
                PlayerDataManager.Instance.PlayerData.CurrentPet.XP += quantity;
                return true;
            default:
                // Pet-model items are never stored; they trigger either the egg scene or the
                // full-slots alert.
                if (itemData.Type == GameDef.ItemType.ITEM_PETPMODEL)
                {
                    // A pet can be added when a free VIP slot exists or fewer than 4 pets are
                    // active.
                    if (PlayerDataManager.Instance.PlayerData.HasFreeVIPSlots() || PlayerDataManager.Instance.PlayerData.ActivePetList.Count() < 4)
                    {
                        int petmodelId = itemData.ReferenceId;
                        string code = StaticDataManager.Instance.getPetModelTextureByID(petmodelId).Code;
                        // DOTween runs the scene switch 2 seconds later, ignoring time scale
                        // because of the true argument, while AddItem returns true at once.
                        DG.Tweening.DOVirtual.DelayedCall(2.0f, () =>
                        {
                            SceneManager.Instance.replaceScene("EggScene",
                                Utils.dictionaryWithKeyValues(new object[]{
                                 "currentpet", "101",
                                "evolutedpet", code,
                            "nextscene" ,"MainGameScene",
                            "cost", 0
                            }));
                        }, true);
                        return true;
                    }

                    HUD alert = HUDController.createHUD("", LanguageMgr.getText("common/alert/119"), HUD.HUDType.kConfirm);
                    alert.OnAlertButtonDidClickEvent += (HUD name, int button) =>
                    {
                        // Any button opens MainGameScene with the shop popup set to
                        // NUTSTORE_MENU_FIELD_POINT.
                        SceneManager.Instance.replaceScene("MainGameScene", Utils.dictionaryWithKeyValues(new object[] { "shopPopup", new int[] { NUTSTORE_MENU_FIELD_POINT } }));
                    };
                    TutorialMgr.instance.CheckFirstRunTutorial(McDef.TutorialId.barn);
                    return false;
                }
                break;
        }

        // Fetches the stack for this id, creating an empty one when absent, so a first add starts
        // from quantity 0.
        ItemInstance itemInstance = itemInstances.GetOrConstruct(item, true);

        itemInstance.id = item;
        itemInstance.quantity += quantity;

        int category = StaticDataManager.Instance.GetItemCategory(item);

        // Reaching exactly 0 removes the stack from both indexes: holding 3 and adding -3 drops
        // it, and the category entry goes too if it held the last stack.
        if (itemInstance.quantity == 0)
        {
            HashSet<ItemInstance> categorySet;
            if (categorizedItems.TryGetValue(category, out categorySet))
            {
                categorySet.Remove(itemInstance);
                if (categorySet.Count < 1)
                {
                    categorizedItems.Remove(category);
                }
            }
            itemInstances.Remove(item);
        }
        else if (itemInstance.quantity < 0)
        {
            // A removal larger than the held stock restores the previous quantity and throws here.
            itemInstance.quantity -= quantity;
            // A brand-new id given a negative quantity is restored to 0 here and removed again
            // before the throw.
            if (itemInstance.quantity == 0) { itemInstances.Remove(item); }
            throw new InvalidOperationException("No more items!");
        }
        else
        {
            // Positive stacks are added to their category set; the HashSet ignores an instance
            // that is already there.
            categorizedItems.GetOrConstruct(category, true).Add(itemInstance);
        }

        if (onItemUpdate != null)
        {
            onItemUpdate(category, item, itemInstance.quantity);
        }
        return true;
    }

    public int GetItemCount(int item)
    {
        ItemInstance itemInstance;
        if (itemInstances.TryGetValue(item, out itemInstance) == true
            && itemInstance != null)
        {
            return itemInstance.quantity;
        }

        return 0;
    }

    public ItemInstance GetItemInstance(int item)
    {
        ItemInstance itemInstance;
        if (itemInstances.TryGetValue(item, out itemInstance) == true
            && itemInstance != null)
        {
            return itemInstance;
        }
        return null;
    }

    /// <summary>
    /// Ids without a stack are skipped, so the list can be shorter than items and keeps their
    /// order.
    /// </summary>
    public List<ItemInstance> GetItemsInstance(int[] items)
    {
        List<ItemInstance> results = new List<ItemInstance>();

        for (var i = 0; i < items.Length; i++)
        {
            ItemInstance itemInstance;
            if (itemInstances.TryGetValue(items[i], out itemInstance) == true
                && itemInstance != null)
            {
                results.Add(itemInstance);
            }
        }
        return results;
    }

    /// <summary>
    /// Empties both indexes without raising onItemUpdate.
    /// </summary>
    public void Clear()
    {
        itemInstances.Clear();
        categorizedItems.Clear();
    }

    /// <summary>
    /// Lazily yields stacks above 0 paired with their static ItemData, skipping ids for which
    /// StaticDataManager returns null.
    /// </summary>
    public IEnumerator<KeyValuePair<ItemData, ItemInstance>> GetEnumerator()
    {
        foreach (var item in itemInstances)
        {
            if (item.Value.quantity <= 0) continue;

            var itemData = StaticDataManager.Instance.GetItemData(item.Key);
            if (itemData != null)
            {
                yield return new KeyValuePair<ItemData, ItemInstance>(itemData, item.Value);
            }
        }
    }

    /// <summary>
    /// Yields nothing for an unknown category; otherwise pairs each stack in the category set with
    /// its ItemData, in HashSet order.
    /// </summary>
    public IEnumerable<KeyValuePair<ItemData, ItemInstance>> GetAllItems(int category)
    {
        HashSet<ItemInstance> categorizedSet;
        if (!categorizedItems.TryGetValue(category, out categorizedSet)) { yield break; }

        foreach (var item in categorizedSet)
        {
            var itemData = StaticDataManager.Instance.GetItemData(item.id);
            if (itemData != null)
            {
                yield return new KeyValuePair<ItemData, ItemInstance>(itemData, item);
            }
        }
    }

    /// <summary>
    /// Adds one milk only when none is held; an existing stack is left unchanged.
    /// </summary>
    public void AddMilk()
    {
        int count = GetItemCount(ITEM_MILK);
        if (count <= 0)
        {
            AddItem(ITEM_MILK, 1);
        }
    }

    /// <summary>
    /// Milk stays while any saved pet is still a Baby; otherwise the whole stack is removed by
    /// adding its negative count, which brings it to 0 and out of both indexes.
    /// </summary>
    public void RemoveMilk()
    {
        List<McPet> SavedPets = new List<McPet>(PlayerDataManager.Instance.PlayerData.PetList);
        if (SavedPets != null)
        {
            if (SavedPets.Any(x => x.growthState == McPetDef.McPetGrowthState.Baby ))
            {
                return;
            }
        }

        int count = GetItemCount(ITEM_MILK);
        if (count > 0)
        {
            AddItem(ITEM_MILK, -GetItemCount(ITEM_MILK));
        }
    }
}
