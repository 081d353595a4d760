/*
 * A popup that decorates a photo and then saves it as a screenshot. The photo arrives through
 * setPhoto, and the two buttons switch the popup into one of two selection stages. A shared
 * horizontal grid then lists that stage's icons, and the stage field decides both the item count
 * and what a click applies. Item 0 clears the stage's decoration, while any other item loads the
 * matching resource. OK hides the controls, captures the screen to a timestamped PNG and closes
 * once the file exists; Cancel steps back from a stage or closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class McPetThumbnailEditor : FensalixOverlayPopup,
							IGridViewDataSourceDelegate, IGridViewDelegate
{	

	// ok button
	private McButton btnOK;

	private McButton btnCancel;
	// panel image
	private Image imgBg;
	// images
	private Image imgFrame;
	private Image imgOverlay;
	private Image imgOverLayLeft;
	private Image imgOverLayRight;


	// clicked the selected one
	private Image selectedObject;

	// photo
	private RawImage imgPhoto;


	// frame
	private McButton btnFrame;
	// sticker
	private McButton btnSticker;
	// gridview
	private GridView gridview;
	
	private McDragableLayer stickerOverlay;

	/// <summary>
	/// Paths the STICKER stage loads into the frame image, indexed by grid item minus one.
	/// </summary>
	private string[] bgs = 
	{
		"UI/camera_frame_star", 
		"UI/camera_frame_heart", 
		"UI/camera_frame_flower", 
		"UI/camera_frame_bird", 
		"UI/camera_frame_king"
	};

	/// <summary>
	/// Paths the Bg stage loads into the left overlay; the right overlay loads the same path with
	/// "_2" appended.
	/// </summary>
	private string[] stickers =
	{
		
		"UI/camera_bg_star", 
		"UI/camera_bg_heart", 
		"UI/camera_bg_flower", 
		"UI/camera_bg_bird", 
		"UI/camera_bg_king"
	};
	
	
	private enum DecorateCoordinate
	{
		UNKNOWN,
		TOPBOTTOM,
		LEFTRIGHT
	}
	
	private DecorateCoordinate[] stickersDecorate = 
	{
		DecorateCoordinate.LEFTRIGHT, 
		DecorateCoordinate.TOPBOTTOM, 
		DecorateCoordinate.TOPBOTTOM, 
		DecorateCoordinate.TOPBOTTOM, 
		DecorateCoordinate.LEFTRIGHT
	};

	/// <summary>
	/// Grid icons for the Bg stage. Entry 0 is the "none" choice, so there is one more icon than
	/// decoration paths.
	/// </summary>
	private  string[] bgIcons =
	{
			
		"UI/no_icon",
		"UI/camera_bg_icon2",
		"UI/camera_bg_icon3",
		"UI/camera_bg_icon4",
		"UI/camera_bg_icon5",
		"UI/camera_bg_icon6",
	};
	/// <summary>
	/// Grid icons for the STICKER stage, laid out the same way as bgIcons.
	/// </summary>
	private  string[] stickerIcons =
	{
		"UI/no_icon",
		"UI/camera_frame_icon2",
		"UI/camera_frame_icon3",
		"UI/camera_frame_icon4",
		"UI/camera_frame_icon5",
		"UI/camera_frame_icon6",
	};

	/// <summary>
	/// Decides which icon list the grid shows and what a grid click changes; it is set only through
	/// showSelection.
	/// </summary>
	private McDef.McThumbnailEditorStage currentStage;
	

    public override void Awake()
	{
        base.Awake();

		this.btnOK = this.GetComp<McButton>("BtnOK");
		this.btnCancel = this.GetComp<McButton>("BtnBack");
		this.imgBg = this.GetComp<Image>("Bg");
		this.imgPhoto = this.GetComp<RawImage>("Bg/Main");
		this.imgFrame = this.GetComp<Image>("Bg/Main/Frame");
		this.btnFrame = this.GetComp<McButton>("BtnFrame");
		this.btnSticker = this.GetComp<McButton>("BtnSticker");
		this.imgOverlay = this.GetComp<Image>("Bg/Main/Overlay");
		this.imgOverLayLeft = this.GetComp<Image>("Bg/Main/OverlayLeft");
		this.imgOverLayRight = this.GetComp<Image>("Bg/Main/OverlayRight");
		
		this.btnFrame.AddOnClickListener(delegate(FENSALIXButtonBase a)
		{
						
			showSelection(McDef.McThumbnailEditorStage.Bg);
		});

		this.btnSticker.AddOnClickListener(delegate(FENSALIXButtonBase a)
		{
			showSelection(McDef.McThumbnailEditorStage.STICKER);
		});


		this.gridview = this.GetComp<GridView>("Gridview/UI_GridView");
	    // Every control is shrunk almost at once and the grid is hidden. The capture starts only
	    // when the OK button's own shrink completes, so none of these controls are on screen for
	    // it.
	    this.btnOK.AddOnClickListener (delegate(FENSALIXButtonBase obj) {
			this.btnCancel.rectTransform.DOScale(0.0f, 0.01f);
			this.btnFrame.rectTransform.DOScale(0.0f, 0.01f);
			this.btnSticker.rectTransform.DOScale(0.0f, 0.01f);
			this.gridview.gameObject.SetActive(false);
			this.btnOK.rectTransform.DOScale(0.0f, 0.01f).OnComplete(delegate {

				// The file name is the local time formatted as yyyyMMddhhmmss plus ".png"; the
				// popup hides only if the path passed to the callback exists as a file.
				McAppController.instance.FensalixScreenCaptureHandler.screenCapture(DateTime.Now.ToString("yyyyMMddhhmmss") + ".png",
					delegate(string filename, Texture2D tex) {
						string path = filename;
						Debug.Log("bingo" + path);
						if(FileUtils.Instance.isFileExist(path)){
							this.hide();
						}

						
					});
			});
		});
		
		
		this.btnCancel.AddOnClickListener(delegate(FENSALIXButtonBase a) {
			// Inside a selection stage, Cancel returns to the two buttons; at the top level it
			// closes the popup.
			if(currentStage == McDef.McThumbnailEditorStage.Bg || currentStage == McDef.McThumbnailEditorStage.STICKER){
				showSelection(McDef.McThumbnailEditorStage.NONE);
			}else{
				this.hide();
			}
		});
		
	}
	
	
	// Use this for initialization
	void Start ()
	{

		base.Start();
		
		this.gridview.setDataSourceDelegate(this);
		this.gridview.setGridViewDelegate(this);
		this.gridview.setEdgeFadeing(false);
		// showSelection below sets Column again, to the icon count of the stage being shown.
		this.gridview.Column = bgs.Length;
		this.gridview.Direction = GridViewDirection.GridViewDirection_Horizontal;
		this.gridview.reloadData();
		this.gridview.EnableAutoScroll = true;
		
		this.showSelection(this.currentStage);

	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void setPhoto(Texture2D texture){
		this.imgPhoto.texture = texture;
		
	}

	public override void show(){
		// Starts enlarged to 1.5 and shrinks to normal size over 0.2 s, then fades the photo in
		// from transparent; showCallBack runs only after both steps.
		this.rectTransform.localScale = new Vector3(1.5f,1.5f,1.5f);
		this.rectTransform.DOScale(1.0f, 0.2f).SetEase(Ease.Linear).OnComplete(()=>{
			this.imgPhoto.color = new Color(1,1,1,0f);
			this.imgPhoto.DOFade(1.0f, 0.2f).OnComplete(()=>{this.showCallBack();});
		});
	}
	public override void hide(){
		this.rectTransform.DOScale(0.0f, 0.3f).SetEase(Ease.Linear).OnComplete(()=>{this.hideCallBack();});
	}

	/// <summary>
	/// true shrinks the four buttons to zero and false restores them to full size; the grid is left
	/// as it is.
	/// </summary>
	public void hideUI(bool v){
		float n = v ? 0.0f : 1.0f;
		this.btnOK.rectTransform.DOScale(n, 0.01f).SetEase(Ease.Linear);
		this.btnCancel.rectTransform.DOScale(n, 0.01f).SetEase(Ease.Linear);
		this.btnFrame.rectTransform.DOScale(n, 0.01f).SetEase(Ease.Linear);
		this.btnSticker.rectTransform.DOScale(n, 0.01f).SetEase(Ease.Linear);
	}

	#region override
	/// <summary>
	/// Both stages list 6 items, the lengths of their icon arrays.
	/// </summary>
	public int numberOfItems (GridView gridveiew){
		if(this.currentStage == McDef.McThumbnailEditorStage.Bg){
			return bgIcons.Length;
		}else{
			return stickerIcons.Length;
		}
	}
	public void gridViewItemDidLongPress( GridView gridview, GridViewItem cell, int idx )	{
	}
	
	public void 
		gridViewItemDidClick( GridView gridview, GridViewItem cell, int idx, Vector2 offset )	{

			McAppController.instance.SEManager.PlaySE("button_click",false);
			if(this.currentStage == McDef.McThumbnailEditorStage.Bg){
				// Index 0 is the "none" icon, so both overlays are made fully transparent without
				// changing their sprites.
				if(idx == 0){
					this.imgOverLayLeft.color = new Color(1f,1f,1f,0f);
					this.imgOverLayRight.color = new Color(1f,1f,1f,0f);
				}else{
					// Grid index 3 loads stickers[2], "UI/camera_bg_flower", on the left and
					// "UI/camera_bg_flower_2" on the right, each set to its sprite's native size
					// and faded in over 0.3 s.
					this.imgOverLayLeft.sprite = (Sprite)Instantiate(Resources.Load(this.stickers[idx-1 ],typeof(Sprite)));
					this.imgOverLayLeft.DOFade(1.0f, 0.3f);
					this.imgOverLayLeft.color = new Color(1f,1f,1f,0f);
					this.imgOverLayLeft.type = Image.Type.Simple;
					this.imgOverLayLeft.SetNativeSize();
					this.imgOverLayRight.sprite = (Sprite)Instantiate(Resources.Load(this.stickers[idx-1] + "_2",typeof(Sprite)));
					this.imgOverLayRight.color = new Color(1f,1f,1f,0f);
					this.imgOverLayRight.DOFade(1.0f, 0.3f);
					this.imgOverLayRight.type = Image.Type.Simple;
					this.imgOverLayRight.SetNativeSize();
				}
			}else{
				if(idx == 0){
					// Clearing hides the frame through transparency only; its sprite stays loaded.
					this.imgFrame.color = new Color(1f,1f,1f,0f);
				}else{
					// The frame sprite is faded in from transparent and drawn tiled.
					this.imgFrame.sprite = (Sprite)Instantiate(Resources.Load(this.bgs[idx-1],typeof(Sprite)));
					this.imgFrame.color = new Color(1f,1f,1f,0f);
					this.imgFrame.DOFade(1.0f,0.3f);
					this.imgFrame.type = Image.Type.Tiled;
				}
			}
	
	}
	public void gridViewDidUpdateCell( GridView gridview, GridViewItem cell, int idx, Vector2 offset )	{
	}
	
	public Vector2 gridViewDidCreateItemSize( GridView gridview )	{
			return new Vector2(160,160);
	}
	public GridViewItem	gridViewDidCreateItem( GridView gridview, int idx )	{
			
			// Recycles a cell from the grid's pool when one is free; otherwise it builds one from
			// the prefab.
			McSelfieGridViewItem g = (McSelfieGridViewItem)gridview.dequeGridItem();
			if( g  == null)
			{
				g = FensalixFactory.createFENSALIXFromPath<McSelfieGridViewItem>( "Prefab/PRE_McSelfieGridview", true);
			}
			
			g.idx = idx;
			if(this.currentStage == McDef.McThumbnailEditorStage.Bg){
				// The bounds check leaves the cell's previous image when idx runs past the icon
				// list.
				if(idx < this.bgIcons.Length){
					g.setMainImage(this.bgIcons[idx]);
				}
			}else{
				if(idx < this.stickerIcons.Length){
					g.setMainImage(this.stickerIcons[idx]);
				}
			}
			return g;
	}
	#endregion
	
	#region ActionMethod
	public void showSelection (McDef.McThumbnailEditorStage page) {
		// The stage must be stored before reloadData, because the data-source callbacks read it to
		// pick the icon list.
		this.currentStage = page;
		switch (page) {
		case McDef.McThumbnailEditorStage.NONE:
			btnFrame.gameObject.SetActive (true);
			btnSticker.gameObject.SetActive (true);
			
			gridview.gameObject.SetActive (false);
			break;
		case McDef.McThumbnailEditorStage.Bg:

			
			
			btnFrame.gameObject.SetActive (false);
			btnSticker.gameObject.SetActive (false);
			
			
			gridview.gameObject.SetActive (true);
			gridview.Column = this.bgIcons.Length;
			gridview.reloadData ();
			
			break;
		case McDef.McThumbnailEditorStage.STICKER:
			btnFrame.gameObject.SetActive (false);
			btnSticker.gameObject.SetActive (false);
			
			gridview.gameObject.SetActive (true);
			gridview.Column = this.stickerIcons.Length;
			gridview.reloadData ();
			
			break;
		}
	}
	#endregion
}
