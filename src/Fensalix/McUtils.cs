using UnityEngine;

public static class McUtils
{
    // Item sprites are named "f" and the item's reference id in three digits, e.g. "f007"; an id with no item row
    // (the quests' 909 caress, 910 selfie, -1 any) names its own.
    public static string GetItemSpriteName(int itemId)
    {
        ItemData data = StaticDataManager.Instance.GetItemData(itemId);
        return string.Format("f{0:000}", data != null ? data.ReferenceId : itemId);
    }

    // The camera of the object named "UICamera" in the scene, or null.
    public static Camera FindUiCamera()
    {
        GameObject uiCamera = GameObject.Find("UICamera");
        return uiCamera == null ? null : uiCamera.GetComponent<Camera>();
    }
}
