using UnityEngine;
using UnityEngine.UI;

public class BathGameIdle : MonoBehaviour {

    [SerializeField] Image img;
    [SerializeField] RectTransform hand;

	// Use this for initialization
	void Start () {
        img.sprite = CCSpriteController.Instance.getSpriteByName("wash");
    }
	
	// Update is called once per frame
	void Update () {
        // Mirrors the image's spin onto the hand. For example, an image at 40 degrees puts the
        // hand at 100.
        var z = 140 - img.rectTransform.localEulerAngles.z;
        hand.localRotation = Quaternion.Euler(0, 0, z);
    }
}
