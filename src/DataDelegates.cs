using System.Collections.Generic;

// Events of the player data, the inventory, the pets, the food menu and the achievements.
public delegate void PlayerDataChanged(string key);
public delegate void ItemUpdateCallback(int category, int itemId, int newQuantity);
public delegate void OnPlayerProfileChange();
public delegate void OnValueChanged(McPetDef.UpdatedProperty property, Dictionary<string, object> data);
public delegate void OnEvolution(int oldPID, int newPID);
public delegate void OnClickFood(ItemInstance item);
public delegate void OnAcheievementDone(List<BaseAchievement> doneList);
public delegate void OnAchievementGet(BaseAchievement achievement);
public delegate void OnAcheievementUnlocked(BaseAchievement achievement);
