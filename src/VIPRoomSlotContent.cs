/*
 * Per-slot anchor, name label and animation setting read by VIPRoomSlot.Init.
 */
using UnityEngine;

public class VIPRoomSlotContent : MonoBehaviour {
    public Transform locator;
    public TextMesh nameText;
    public string    actionName;
    public bool isTriggerAnim;
}
