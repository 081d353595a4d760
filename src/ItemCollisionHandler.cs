/*
 * Drives a thrown food item's life. It starts HOLDING, and the first relevant contact settles it.
 * Entering a trigger on a Donku-tagged object feeds the pet the food data for the stored item id,
 * flags it as caught and marks it EATEN. Hitting a Floor-tagged collider flags the food as dropped
 * and marks it LANDED. _isCollided ignores any later contact. Update destroys the object once the
 * state is LANDED, EATEN or NONEED, so setState from outside can also remove it.
 */
using UnityEngine;

public class ItemCollisionHandler : MonoBehaviour
{

    public enum ItemState
    {
        NONE,
        HOLDING,
        FLYING,
        LANDED,
        EATEN,
        NONEED
    }
    private int _itemid;
    private ItemState state;
    private bool _isCollided = false;

    // Use this for initialization
    void Start()
    {
        state = ItemState.HOLDING;
    }

    // Update is called once per frame
    void Update()
    {


        switch (state)
        {
            case ItemState.LANDED:
            case ItemState.EATEN:
            case ItemState.NONEED:
                Destroy(gameObject);
                break;
            default:
                break;
        }
    }

    public void setItemID(int itemid)
    {
        _itemid = itemid;
    }

    public void setState(ItemState s)
    {
        state = s;
    }

    void OnTriggerEnter(Collider other)
    {
        if (_isCollided)
            return;
        
        GameObject go = other.gameObject;

        if (go.tag.Equals("Donku"))
        {
            GameWorld.Instance.Pet.eatFood(StaticDataManager.Instance.getFoodData(_itemid));
            GameWorld.Instance.Pet.DisplayNew.IsCatchedFood = true;
            setState(ItemState.EATEN);
            _isCollided = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (_isCollided)
            return;

        if (!collision.collider.CompareTag("Floor"))
            return;
        
        GameObject hit = collision.gameObject;
        if (hit.tag.Equals("Floor"))
        {
            GameWorld.Instance.Pet.DisplayNew.IsFoodDropped = true;
        }
        setState(ItemCollisionHandler.ItemState.LANDED);
        _isCollided = true;
    }
}
