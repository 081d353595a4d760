/*
 * Grid cell that shows one sprite in its child image, which is found during Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmojiGridViewItem : GridViewItem
{

    Image content;

    void Awake()
    {
        content = GetComp<Image>("Image");

        base.Awake();
    }

    void Start()
    {

    }

    public void setImage(Sprite sprite){
        content.sprite = sprite;
    }

}
