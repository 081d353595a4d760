using UnityEngine;

// The screen that 2D loot flies to: the screen points of its buttons and the rect the icons are shown under.
public interface IDropItemMgr
{
    Vector2 GetGoldBtnScreenPos();
    Vector2 GetPetStatusScreenPos();
    Vector2 GetFoodBtnScreenPos();
    RectTransform GetTargetTransform();
}
