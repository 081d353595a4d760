/*
 * UI food piece with physics: a 2D rigidbody and circle collider, a sprite setter, a distance hit
 * test and a switch that freezes or frees the body.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CircleCollider2D))]
public class PetFood2D : FensalixUIBaseObject
{
    Image image;
    Rigidbody2D rdBody;
    float minDectection = 65f;

    void Awake()
    {
        base.Awake();
        rdBody = GetComponent<Rigidbody2D>();
        image = GetComponent<Image>();
    }

    public void setSprite(Sprite spr)
    {
        image.sprite = spr;
    }

    public void setItem(ItemData item)
    {

    }

    public bool checkHit(Vector2 screenpt)
    {
        // Compares the point with the anchored position, so both must be in the same space; for
        // example, a distance of 64.9 counts as a hit and 65 does not.
        float distance = Vector2.Distance(screenpt, rectTransform.anchoredPosition);
        if (distance < minDectection)
        {
            return true;
        }
        return false;
    }

    public void disablePhysic(bool b)
    {
        if (b)
        {
            // Freezes both position and rotation, which holds the piece still; passing false
            // clears every constraint.
            rdBody.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
        }
        else
        {
            rdBody.constraints = RigidbodyConstraints2D.None;
        }
    }
}
