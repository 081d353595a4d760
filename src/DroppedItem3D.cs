/*
 * Implements a 3D dropped item with no drop or stay phase. Show picks a material from mapping by
 * itemId, tints the end particle to that material's color, activates the object and immediately
 * calls ToInventory. ToInventory moves the object in world space to targetPos over 0.5 seconds,
 * then hides the mesh, shows the particle and removes the item through mgr one second later. Reset
 * re-enables the renderer and hides the particle so the next Show starts visible.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DroppedItem3D : DroppedItem {

    [SerializeField] private MeshRenderer renderer;
    [SerializeField] private ParticleSystem endParticle;
    [SerializeField] private FramFragmentVariants mapping;

    void Start() {
        endParticle.gameObject.SetActive(false);
    }

    private void Update()
    {
        
    }
    public override void Reset() {
        renderer.enabled = true;
        this.gameObject.SetActive(false);
        endParticle.gameObject.SetActive(false);
        data = null;
        EndCallback = null;
        state = DropItemMgr.DroppedItemState.HIDE;
        KillAllTween();
    }

    public override void SetData(DropItemData d, OnDroppedItemEnd callback) {
        data = d;
        EndCallback = callback;
    }
    public override void Show(Vector3 relateAnimPos, Vector3 worldPos) {
        if (state != DropItemMgr.DroppedItemState.HIDE)
        {
            return;
        }
        renderer.sharedMaterial = mapping[GetData<DropItemData3D>().itemId];
        // Copying the material color makes the end burst match the item's color.
        endParticle.startColor = renderer.sharedMaterial.color;
        

        gameObject.SetActive(true);
        state = DropItemMgr.DroppedItemState.STAYING;
        ToInventory();
    }

    public override void ToInventory() {        

        inveTween = transform.DOMove(GetData<DropItemData3D>().targetPos, 0.5f).SetEase(Ease.InSine).OnComplete(()=>{
            endParticle.gameObject.SetActive(true);
            renderer.enabled = false;
            inveTween = null;
            // The one-second delay lets the end particle play before the manager removes the item.
            DOVirtual.DelayedCall(1f, delegate {
                if (mgr != null) {
                    mgr.KillDropItem(this);
                }
            });
            
        });

        McAppController.instance.SEManager.PlaySE("pick", true);
    }

}
