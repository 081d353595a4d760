/*
 * A settings popup with checkboxes and share buttons. Start sets each checkbox from the current
 * state: NFC mirrors its handler but can't be changed here, and Bluetooth is shown off and
 * disabled. Music and sound each keep a SoundMgr flag and a manager flag, and a change flips both.
 * Touching anywhere on the popup closes it with a bounce.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;



public class McSettingPopup : FensalixOverlayPopup,  IPointerDownHandler
{
	[SerializeField]
	private FENSALIXCheckBox chxBlutooth;
	[SerializeField]
	private FENSALIXCheckBox chxNFC;
	[SerializeField]
	private FENSALIXCheckBox chxMusic;

	[SerializeField]
	private FENSALIXCheckBox chxSound;
	[SerializeField]
	private McButton btnFacebook;

	[SerializeField]
	private McButton btnTwitter;
	


	// Use this for initialization
	void Awake () {
        base.Awake();

	}
	
	void Start () {
		
		this.chxNFC.setFensalixEnable (false);
		this.chxNFC.IsOn = NFCHandler.Instance.isON;
		this.chxBlutooth.IsOn = false;
		this.chxBlutooth.setFensalixEnable (false);
		
		this.btnTwitter.setFensalixEnable (true);
		this.btnFacebook.setFensalixEnable (true);
		
		// Both buttons make the same "openApp" call on the current Android activity, reached
		// through Unity's Android bridge.
		this.btnTwitter.AddOnClickListener (delegate(FENSALIXButtonBase a) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("openApp", "com.cc.appdemo");
		});
		
		this.btnFacebook.AddOnClickListener (delegate(FENSALIXButtonBase a) {
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("openApp", "com.cc.appdemo");
		});

		this.chxMusic.IsOn = McAppController.instance.BGMManager.IsEnabled;
		this.chxMusic.addValueChangeListener (delegate(FENSALIXCheckBox box, bool v) {
            // The handler ignores the new checkbox value v and inverts both current flags instead;
            // the sound handler below works the same way.
            SoundMgr.instance.setMusicOnOff(!SoundMgr.instance.IsMusicOn);
            McAppController.instance.BGMManager.IsEnabled = !McAppController.instance.BGMManager.IsEnabled;
        });

		this.chxSound.IsOn = McAppController.instance.SEManager.IsEnabled;
		this.chxSound.addValueChangeListener (delegate(FENSALIXCheckBox box, bool v) {
            SoundMgr.instance.setSoundOnOff(!SoundMgr.instance.IsSoundOn);
            McAppController.instance.SEManager.IsEnabled = !McAppController.instance.SEManager.IsEnabled;
        });


	}

	// Update is called once per frame
	void Update () {
		
	}
	
	public override void show(){
		// Grows from zero to full size over 0.5 s with a bounce ease, then runs showCallBack.
		this.rectTransform.localScale = Vector3.zero;
		this.rectTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{this.showCallBack();});
	}
	public override void hide(){
		this.rectTransform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutBounce).OnComplete(()=>{this.hideCallBack();});
	}


	/// <summary>
	/// Any pointer press that reaches this popup closes it.
	/// </summary>
	public void OnPointerDown (PointerEventData data)
	{
		this.hide ();
	}

}
