/*
 * Populates one VIP room. It spawns a pet model for each occupied slot into the matching content
 * locator, sets its name label and animation, and registers the pet's collider with the scene
 * camera's raycaster. A touch start on a collider hands that pet to the parent scene's Take. Wall
 * renderers get random textures, and OnDestroy unregisters the colliders.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using ObjectPools;

public class VIPRoomSlot : MonoBehaviour {

    [FormerlySerializedAs("slots")]
    public Transform[] slotsTransform;

    [NonSerialized]
    private McPet[] petDatas;
    public Collider[] slotColliders;

    public Texture2D[] wallTextures;
    public Renderer[] wallRenderers;

    /// <summary>
    /// Static cache with one material per texture, shared across rooms. Each material is cloned
    /// from the shared material of the first renderer that needed that texture.
    /// </summary>
    private static readonly Dictionary<Texture2D, Material> runtimeMaterials = new Dictionary<Texture2D, Material>();

    private VIPRoomScene parent;

    public int FreeSlots
    {
        get { return freeSlots; }
    }

    private int freeSlots;

    private Camera camera;
    private McPet selectedPet;
    public void Init(VIPRoomScene scene, int[] slots, int roomIndex, IEnumerable<VIPRoomSlotContent> contents)
    {
        camera = scene.camera;

        parent = scene;
        // Counts the slots whose id is 0 or less.
        freeSlots = 0;
        var playerData = PlayerDataManager.Instance.PlayerData;
        var availableSlots = System.Math.Min(scene.slotsPerRoom, slots.Length);
        petDatas = ObjectPools.ArrayPool.Rent<McPet>(availableSlots, false);
        var contentArray = contents.ToArray();

        for (int i = 0; i < availableSlots; i++)
        {
            // Uses the same flat layout as the minimap: slot i of room r is at i + r *
            // slotsPerRoom.
            int petId = slots[i + roomIndex * scene.slotsPerRoom];

            if (petId <= 0)
            {
                ++freeSlots;
                continue;
            }

            petDatas[i] = playerData.GetPetByID(petId);
            var npc = DonkuFactory.createDonku(petDatas[i]);
            // Contents are matched to slots by position, so there must be at least as many
            // contents as used slots.
            var content = contentArray[i];
            npc.transform.SetParent(content.locator, false);

            content.nameText.text = petDatas[i].Alias;
            if(!string.IsNullOrEmpty(content.actionName))
            {
                // Trigger animations fire once; otherwise the named bool is set to true.
                if(content.isTriggerAnim)
                    npc.animatorController.SetAnimatorTrigger(content.actionName);
                else
                    npc.animatorController.SetAnimatorConditionBool(content.actionName, true);
            }
            // The collider index matches the petDatas index, which OnHit relies on to find the
            // touched pet.
            slotColliders[i] = npc.GetComp<Collider>("SelfieCollider");
            RaycastColliderCamera.RegisterTarget(camera, slotColliders[i], OnHit);
        }

        foreach (var renderer in wallRenderers) {
            if (!renderer) {
                continue;
            }

            var randWall = Helper.RandomValue(wallTextures);
            // Builds the material on first use of a texture and reuses it afterwards.
            renderer.sharedMaterial = runtimeMaterials.GetOrDefault(randWall, () =>
                                                                    new Material(renderer.sharedMaterial) { mainTexture = randWall });
        }
    }

    void OnDestroy()
    {
        if (!camera) {
            return;
        }

        var raycast = camera.GetComponent<RaycastColliderCamera>();
        if (!raycast) {
            return;
        }      

        foreach (var slotCollider in slotColliders) {
            raycast.UnregisterTarget(slotCollider);
        }
    }

    /// <summary>
    /// Acts only on touch start: finds the index of the hit collider and hands that slot's pet to
    /// the parent. Any other touch returns NonBlocked.
    /// </summary>
    TouchHandledState OnHit(RaycastHit hit, int touchId, TouchState touchState)
    {
        if (touchState == TouchState.StartTouch)
        {
            for (int i = 0, iMax = slotColliders.Length; i < iMax; ++i)
            {
                if (slotColliders[i] == hit.collider)
                {
                    parent.Take(petDatas[i]);
                    return TouchHandledState.Handled;
                }
            }
        }

        return TouchHandledState.NonBlocked;
    }
}
