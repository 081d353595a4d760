/*
 * Puts the current pet in front of the main camera so the player can drag, pinch-scale and twist
 * it with up to two fingers, add stickers from a gallery, and capture the screen as a photo. Each
 * frame, inputUpdate first offers the touches to the sticker layer and only tracks fingers itself
 * when that layer declines them. The control field carries the chosen gesture across frames until
 * the finger count changes. lastTouchPos is refreshed at the end of every inputUpdate, so each
 * step uses one frame's movement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SpriteMask;
using System;
using DG.Tweening;

public class NewSelfieScene : FENSALIXScene
{
	/// <summary>
	/// One finger starts MOVE or ROTATE_HORIZONTAL, a second finger can turn MOVE into SCALE or
	/// ROTATE, and NONE returns once no finger is tracked.
	/// </summary>
	public enum Control {
		NONE,MOVE,ROTATE_HORIZONTAL,SCALE,ROTATE
	}
	private RuntimeDonku curPet;
	
	private Camera _mainCam;
	public Camera _uiCamera;
	
	private McButton btnTakePhoto;
	private UICustomButtonBase btnBack;
	private Image shutterScreen;
	private Image rotateControl;
	private Canvas canvas;
	private Button btnEmojiGallery;
	private McDragableLayer stickerLayer;
	private UICustomButtonBase btnTrash;

	public class TouchInfo
	{
		public int touchID;
		public Vector2 lastTouchPos;
		public Vector2 touchPos;
	}

	/// <summary>
	/// Holds fingers in the order they began, so touchList[0] is the earliest finger still down;
	/// touchRefList indexes the same objects by fingerId, and touchCount is kept equal to their
	/// number.
	/// </summary>
	private List<TouchInfo> touchList = new List<TouchInfo>();
	private Dictionary<int,TouchInfo> touchRefList = new Dictionary<int,TouchInfo>();
	private int touchCount = 0;
	private Control control;
	
	private Transform selectedDonku;
	
	private bool isHandle = false;
	void Awake()
	{
		canvas = GetComponent<Canvas>();
		
		btnBack = GetComp<UICustomButtonBase>("BtnBack");
		btnTakePhoto = GetComp<McButton>("BtnTake");
		shutterScreen = GetComp<Image>("ShutterScreen");
		rotateControl = GetComp<Image>("RotateControl");
		btnEmojiGallery = GetComp<Button>("BtnEmojiGallery");
		btnTrash = GetComp<UICustomButtonBase>("BtnTrash");
		
		
		stickerLayer = GetComponent<McDragableLayer>();
		stickerLayer.DidStartDragEvent += delegate{TrashIn();};
		stickerLayer.DidEndDragEvent += delegate{TrashOut();};
		
		rotateControl.gameObject.SetActive(false);

		btnBack.SetOnClickCallback(delegate{
			UiParticleMgr.instance.ParticleCam.gameObject.SetActive(true);
			SceneManager.Instance.backScene();
		});
		
		btnTakePhoto.AddOnClickListener(delegate(FENSALIXButtonBase a){
			McAppController.instance.SEManager.PlaySE("cam_shutter");	
			displayUI(false);

			float refWidth = Screen.orientation == ScreenOrientation.LandscapeLeft ? Screen.height : Screen.width;
			float refHeight = Screen.orientation == ScreenOrientation.LandscapeLeft ? Screen.width : Screen.height;

			// The buttons are hidden before the capture is requested and shown again in its
			// callback, just before the white flash.
			McAppController.instance.FensalixScreenCaptureHandler.screenCapture(DateTime.Now.ToString("yyyyMMddhhmmss")+".png",delegate(string filename,Texture2D tex){
				Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition(11, PlayerDataManager.Instance.PlayerData.CurrentPet.UID, 910);
				displayUI(true);
				ShutterScreenOn();
			});
		});
		
		btnEmojiGallery.onClick.AddListener(
		delegate{
			GalleryHUD hud = HUDController.createHUD(string.Empty,string.Empty,"GalleryHUD",HUD.HUDType.kCustom,null) as GalleryHUD;
			hud.onClickItemEvent+=stickerLayer.createSticker;
			
			hud.push(true);
		});


		// Must be set before createDonku, which places the pet with it.
		_mainCam = Camera.main;
		createDonku(PlayerDataManager.Instance.PlayerData.CurrentPet);
		shutterScreen.gameObject.SetActive(false);
		UiParticleMgr.instance.ParticleCam.gameObject.SetActive(false);
	}
	
	void createDonku(McPet pet)
	{
		curPet = DonkuFactory.createDonku(pet.PID);
		curPet.setPet(pet);

		curPet.transform.transform.localScale = new Vector3(4,4,4);
		curPet.transform.position = _mainCam.ViewportToWorldPoint(new Vector3(0.5f,0.5f,10));
		
		curPet.transform.rotation = Quaternion.LookRotation(_mainCam.transform.position - curPet.transform.position);
		curPet.pauseBehavior();
		var child = new GameObject("dummy");
		child.transform.SetParent(curPet.transform);
		child.transform.localPosition = new Vector3(0f,0.86f,0.3f);
		child.transform.localRotation = new Quaternion();

	}
	
	void Start()
	{
	}

	/// <summary>
	/// 하단, 상단 UI가 사라지거나 나타나게 합니다.
	/// </summary>
	private void displayUI(bool v)
	{
		btnTakePhoto.gameObject.SetActive(v);
		btnBack.gameObject.SetActive(v);
		btnEmojiGallery.gameObject.SetActive(v);
	}

	/// <summary>
	/// 휴지통 버튼이 들어옵니다.
	/// </summary>
	private void TrashIn()
	{
		// The back and trash buttons trade one slot: back leaves to x −100 in 0.3 s and only then
		// does trash arrive at x 10, so the swap takes 0.6 s; TrashOut reverses it.
		btnBack.GetComponent<RectTransform>().DOAnchorPosX(-100,0.3f).OnComplete(()=>{
			btnTrash.GetComponent<RectTransform>().DOAnchorPosX(10,0.3f);
		});
	}

	/// <summary>
	/// 휴지통 버튼이 나갑니다.
	/// </summary>
	private void TrashOut()
	{
		btnTrash.GetComponent<RectTransform>().DOAnchorPosX(-100,0.3f).OnComplete(()=>{
			btnBack.GetComponent<RectTransform>().DOAnchorPosX(10,0.3f);
		});
	}

	void ShutterScreenOn()
	{
		// Resetting to opaque white restores the alpha that the previous flash faded to 0.
		shutterScreen.color = Color.white;
		shutterScreen.gameObject.SetActive(true);
		shutterScreen.DOFade(0,0.3f).OnComplete(()=>{
			shutterScreen.gameObject.SetActive(false);
		});
	}
	
	void Update()
	{
		inputUpdate();
	}
	
	public override void onSceneLoaded(Dictionary<string,object> data)
	{
		
	}
	
	
	private void inputUpdate()
	{
		if (!stickerLayer.handleTouch())
		{
			Touch[] touches = Input.touches;
			// Set when any finger begins this frame; the gesture step below is then skipped for
			// that frame.
			bool hasEnded = false;
		
			for(int i = 0 ; i < touches.Length ; i ++)
			{
				switch(touches[i].phase)
				{
					case TouchPhase.Began:
						hasEnded = true;

						var info = new TouchInfo ();
						info.touchID = touches[i].fingerId;
						info.lastTouchPos = touches[i].position;
						info.touchPos = touches[i].position;
				
						touchRefList.Add(info.touchID,info);
						touchList.Add(info);
					
						touchCount++;

						if(touchCount == 1)
						{
							// Only the first finger picks the target: hitting the rotate
							// controller as well as a pet gives ROTATE_HORIZONTAL, and a pet alone
							// gives MOVE.
							selectedDonku = getTouchingDonku(info.touchPos);
							if(isTouchingRotateController(info.touchPos) && selectedDonku != null)
							{
								control = Control.ROTATE_HORIZONTAL;
								isHandle = true;
							}
							else if(selectedDonku != null)
							{
								control = Control.MOVE;
								isHandle = true;
							}
							else if(selectedDonku == null)
								isHandle = false;
						}
						break;
					case TouchPhase.Canceled:
					case TouchPhase.Ended:
						if(!touchRefList.ContainsKey(touches[i].fingerId))
							continue;
						var curInfo = touchRefList[touches[i].fingerId];
						touchRefList.Remove(touches[i].fingerId);
						touchList.Remove(curInfo);

						touchCount--;
						// Going from two fingers to one leaves SCALE or ROTATE: the mode is
						// re-chosen from the lifted finger's last position and the pet picked by
						// the first touch.
						if(touchCount == 1)
						{
							if(isTouchingRotateController(curInfo.touchPos) && selectedDonku != null)
							{
								control = Control.ROTATE_HORIZONTAL;
								rotateControl.gameObject.SetActive(true);
							}else if(selectedDonku != null)
							{
								control = Control.MOVE;
							}
						}
						
						if(touchCount == 0)
						{
							control = Control.NONE;
							rotateControl.gameObject.SetActive(false);
								
						}
				
						break;
					case TouchPhase.Moved:
					case TouchPhase.Stationary:
						if(!touchRefList.ContainsKey(touches[i].fingerId))
							continue;
							 
						touchRefList[touches[i].fingerId].touchPos = touches[i].position;
						break;
				}
		
				if(i == 1)
					break;
			}
		
		
			if(!hasEnded)
			{
			
				if(touchCount == 2)
				{
					if(control == Control.MOVE && selectedDonku != null)
					{
						// The pinch delta is this frame's finger spread minus last frame's:
						// fingers that were 200 px apart and are now 205 px apart give 5, which is
						// above 2.3, so the mode becomes SCALE; otherwise a horizontal move of the
						// first finger beyond 0.7 px gives ROTATE. The test only runs in MOVE, so
						// the new mode holds until a finger lifts.
						float dist = Vector2.Distance(touchList[0].touchPos, touchList[1].touchPos) - Vector2.Distance(touchList[0].lastTouchPos,touchList[1].lastTouchPos);
						
						if(Mathf.Abs(dist) > 2.3f)
						{
							control = Control.SCALE;
							
						}else if(Mathf.Abs((touchList[0].touchPos - touchList[0].lastTouchPos).x) > 0.7f)
						{
							control = Control.ROTATE;
						}
					}
				}
			
				switch(control)
				{
					case Control.MOVE:
						// Both touch positions are unprojected at the pet's distance from the
						// camera, so their difference is the world step that keeps the pet under
						// the finger at its own depth.
						float dd = Vector3.Distance(selectedDonku.position,_mainCam.transform.position);
						
						Vector3 v = (_mainCam.ScreenToWorldPoint(new Vector3(touchList[0].touchPos.x,touchList[0].touchPos.y,dd))) - (_mainCam.ScreenToWorldPoint(new Vector3(touchList[0].lastTouchPos.x,touchList[0].lastTouchPos.y,dd)));
						selectedDonku.position += v;
						rotateControl.transform.position = new Vector3(selectedDonku.position.x,selectedDonku.position.y,0);
						rotateControl.gameObject.SetActive(true);
						break;
						
					case Control.SCALE:
						float d = 1/Vector3.Distance(selectedDonku.position,_mainCam.transform.position);
						float dist = Vector2.Distance(touchList[0].touchPos, touchList[1].touchPos) - Vector2.Distance(touchList[0].lastTouchPos,touchList[1].lastTouchPos);
						
						// A 10 px widening adds 0.1 on each axis, taking scale 4 to 4.1; the
						// bounds given to Helper.Clamp are 2 and 6 per axis.
						float distMul = dist * 0.01f;
						selectedDonku.localScale += new Vector3(distMul,distMul,distMul);
						selectedDonku.localScale = Helper.Clamp(selectedDonku.localScale,new Vector3(2,2,2),new Vector3(6,6,6));
						
						rotateControl.transform.position = new Vector3(selectedDonku.position.x,selectedDonku.position.y,0);
						break;
						
					case Control.ROTATE_HORIZONTAL:
						// Yaw is −2 degrees per pixel of horizontal finger motion: 10 px to the
						// right turns the pet by −20 degrees.
						float dd2 = (touchList[0].touchPos - touchList[0].lastTouchPos).x;
						selectedDonku.localEulerAngles += new Vector3(0,-dd2* 2,0);
						rotateControl.transform.position = new Vector3(selectedDonku.position.x,selectedDonku.position.y,0);
						rotateControl.gameObject.SetActive(true);
						isHandle = true;
						break;
						
					case Control.ROTATE:
						float dd3 = (touchList[0].touchPos - touchList[0].lastTouchPos).x;
						// Multiplying on the right turns the pet about its own local Y axis.
						selectedDonku.rotation *= Quaternion.Euler(0,-dd3* 2,0);
						isHandle = true;
						break;
				}
			}
		}
		else
		{
			// Fingers lifted while the sticker layer has the touch are still untracked here.
			foreach (var t in Input.touches)
			{
				if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && touchRefList.ContainsKey(t.fingerId))
				{
					touchList.Remove(touchRefList[t.fingerId]);
					touchRefList.Remove(t.fingerId);
					touchCount--;
					if (touchCount == 0)
					{
						control = Control.NONE;
						rotateControl.gameObject.SetActive(false);
					}
				}
			}
		}
		
		// Runs on both branches so the next frame's deltas cover only that frame; without it they
		// would grow from where each finger first landed.
		foreach (var item in touchList) {
			item.lastTouchPos = item.touchPos;
		}
	}
	
	
	
	Transform getTouchingDonku(Vector2 screenPos)
	{
		RaycastHit hit;
		// Layer 17 is tried before layer 20, so a hit on 17 wins; the collider's root is returned
		// so the whole pet moves.
		if (Physics.Raycast(_mainCam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, 1<<17))
		{
			return hit.collider.transform.root;
		}
		else if(Physics.Raycast(_mainCam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, 1<<20))
		{
			return hit.collider.transform.root;
		}

		return null;
	}
	/// <summary>
	/// 해당 포인트가 회전 제어 UI 영역을 건드렸는지 알아냅니다.
	/// </summary>
	private bool isTouchingRotateController(Vector2 screenPos)
	{
		RaycastHit hit;
		// Unlike getTouchingDonku, the ray starts from the UI camera and only layer 20 counts.
		if (Physics.Raycast(_uiCamera.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, 1<<20))
		{
			return true;
		}

		return false;
	}
}
