/*
 * Swings a finger image back and forth between -90 and 0 degrees at 200 degrees per second to show
 * a rotate gesture.
 */
using UnityEngine;
using UnityEngine.UI;

public class MilkGameIdle : MonoBehaviour {

    [SerializeField] Image img;
    [SerializeField] Image sign;
    float tempz;
    float dir = -1;

	// Use this for initialization
	void Start () {
        sign.sprite = CCSpriteController.Instance.getSpriteByName("ui_tutorial_rotate_sign");
        img.sprite = CCSpriteController.Instance.getSpriteByName("finger");
        tempz = img.rectTransform.localRotation.eulerAngles.z;
    }
	
	// Update is called once per frame
	void Update () {
        tempz += 200 * Time.deltaTime * dir;
        img.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, tempz));
        // On overshoot the direction flips and the angle is clamped; at 60 fps each step is about
        // 3.3 degrees, so one sweep takes about 0.45 s.
        if(tempz < -90 || tempz > 0)
        {
            dir *= -1;
            tempz = Mathf.Clamp(tempz, -90, 0);
            img.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, tempz));
        }      
    }
}
