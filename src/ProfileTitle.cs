/*
 * Profile header with a name and three labelled values. Each value's child Text is found under its
 * group, and a group is hidden when its value is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileTitle : FensalixUIBaseObject
{
    Text txtName;
    Text txtLeft;
    Text txtCenter;
    Text txtRight;

    void Awake()
    {
        txtName = GetComp<Text>("TxtName");

        txtLeft = GetComp<Text>("Age/Text");
        txtCenter = GetComp<Text>("Sex/Text");
        txtRight = GetComp<Text>("Fat/Text");
    }

    void Start()
    {

    }

    void Update()
    {

    }
    public void setTitles(string left, string center, string right)
    {
        // Hides the parent group, not just the text, so the label goes away too; a null value
        // would throw on Length.
        if(center.Length == 0){
            txtCenter.transform.parent.gameObject.SetActive(false);
        }
        if(left.Length == 0){
            txtLeft.transform.parent.gameObject.SetActive(false);
        }
        if(right.Length == 0){
            txtRight.transform.parent.gameObject.SetActive(false);
        }
        txtLeft.text  =     left;
        txtCenter.text  =   center;
        txtRight.text  =    right;
    }
    public void setName(string name){
        txtName.text = name;
    }

}
