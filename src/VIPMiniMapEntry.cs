/*
 * Fills one minimap room cell with pet sprites for its occupied slots, and swaps all background
 * sprites when it is the start room.
 */
using UnityEngine;
using UnityEngine.UI;

public class VIPMiniMapEntry : MonoBehaviour {

	public Image[] entries;
    public Image[] backgrounds;
    public Sprite startBg;
    public void Init(VIPRoomScene scene, int[] slots, int roomIndex, bool isStart)
    {
        var playerData = PlayerDataManager.Instance.PlayerData;
        StaticDataManager staticData = StaticDataManager.Instance;
        // Capped by the room size, the slot array and the available images.
        var maxEntries = Mathf.Min(scene.slotsPerRoom, slots.Length, entries.Length);

        for (int i = 0; i < maxEntries; ++i)
        {
            // Slots are stored flat: with 4 per room, slot 1 of room 2 is index 9.
            int petId = slots[i + roomIndex * scene.slotsPerRoom];

            // Empty slots (id 0 or less) leave their image untouched.
            if (petId <= 0)
                continue;

            entries[i].enabled = true;

            entries[i].sprite = staticData.getPetModelTexture(playerData.GetPetByID(petId).PID).TennisSprite;
        }

        if (isStart)
        {
            foreach (var bg in backgrounds)
            {
                bg.sprite = startBg;
            }
        }
    }
}
