using UnityEngine;

public static class McUtils
{
    // Item sprites are named "f" and the item's reference id in three digits, e.g. "f007".
    public static string GetItemSpriteName(int itemId)
    {
        return string.Format("f{0:000}", StaticDataManager.Instance.GetItemData(itemId).ReferenceId);
    }

    // The camera of the object named "UICamera" in the scene, or null.
    public static Camera FindUiCamera()
    {
        GameObject uiCamera = GameObject.Find("UICamera");
        return uiCamera == null ? null : uiCamera.GetComponent<Camera>();
    }
}
