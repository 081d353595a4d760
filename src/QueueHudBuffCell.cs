using UnityEngine;
using NewResourceSolution;
using UnityEngine.UI;

public class QueueHudBuffCell : MonoBehaviour
{

    Image imgIcon;

    void Awake()
    {
        imgIcon = transform.GetComp<Image>("Image");
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Needs Awake to have run first, since imgIcon is looked up there.
    /// </summary>
    public void ChangeIcon(string iconName)
    {
        imgIcon.sprite = CCSpriteController.Instance.getSpriteByName(iconName);
    }

    // Update is called once per frame
    void Update()
    {

    }

}
