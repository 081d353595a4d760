/*
 * Shows a floating text label that fades out. Show resets it to opaque white and turns the fade
 * on, Update lowers alpha each frame, and Hide deactivates it once alpha reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class DroppedItemCount : MonoBehaviour {
    private const float DURATION = 1f;
    private Text txt;
    private RectTransform _rectTran;
    public RectTransform recttransform
    {
        get
        {
            return _rectTran;
        }
    }

    private bool fradeOut = false;
    void Awake()
    {
        txt = GetComponent<Text>();
        _rectTran = GetComponent<RectTransform>();
    }
    // Use this for initialization
    void Start () {
	
	}

    public void Show(string s)
    {
        txt.color = Color.white;
        txt.text = s;
        gameObject.SetActive(true);
        fradeOut = true;
    }

    public void Hide()
    {
        fradeOut = false;
        gameObject.SetActive(false);
    }
	// Update is called once per frame
	void Update () {
        if (fradeOut)
        {
            // Alpha drops by deltaTime/DURATION per frame, so with DURATION 1 it fades from 1 to 0
            // in about one second, roughly 0.0167 per frame at 60 fps.
            txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, txt.color.a - Time.deltaTime / DURATION);
            if (txt.color.a <= 0)
            {
                Hide();
            }
        }
	}
}
