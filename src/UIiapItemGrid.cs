using UnityEngine;
using UnityEngine.UI;

// One pack in the shop grid of coin and gem packs: its picture, amount and price.
public class UIiapItemGrid : GridViewItem
{
    [SerializeField]
    Image imgItem;
    [SerializeField]
    Text txtName;
    [SerializeField]
    Text txtCost;

    public void setCost(float cost)
    {
        txtCost.text = "$" + cost.ToString("0.00");
    }

    public void setName(string name)
    {
        txtName.text = name;
    }

    public void setSprite(string name)
    {
        imgItem.sprite = CCSpriteController.Instance.getSpriteByName(name);
    }
}
