/*
 * Shows a help panel whose title and body come from LanguageMgr, with the body picked by
 * displayType between music and tennis help. Awake finds the child components by path and wires
 * the close button, Start puts the canvas on the main camera and fills the text, and show and
 * dismiss animate the panel in and out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class HowToPlayHUD : HUD {

		private Text txtTitle;
		private Text txtContent;
		private Button btnClose;

		public enum DisplayType{
				music, 
				tennis
		}

		private RectTransform contentTrans;
		private CanvasGroup container;
		/// <summary>
		/// Read once in Start through InitText, so it has to be set before Start runs; a later
		/// change does not refresh the text.
		/// </summary>
		public DisplayType displayType  = DisplayType.music;

		public override void Awake()
		{
			contentTrans = GetComp<RectTransform>("Bg");
			container = GetComp<CanvasGroup>("Bg/Container/");
			btnClose  = GetComp<Button>("Bg/Container/BtnClose");

			btnClose.onClick.AddListener(()=>{
				McAppController.instance.SEManager.PlaySE("cancel");
				dismiss();
			});

			txtContent = GetComp<Text>("Bg/Container/ScrollRect/Content");
			txtTitle =  GetComp<Text>("Bg/Container/txtTitle");
			
			base.Awake();
		}

		public override void Start()
		{
			base.Start();

			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = Camera.main;
			canvas.sortingOrder = 200;

			InitText();
		}

		void InitText(){
			txtTitle.text = LanguageMgr.getText("common/tennis/how");
			
			string s = string.Empty;
			
			if(displayType == DisplayType.music){
				s = LanguageMgr.getText("mini_game/music/help");
			}
			else{
				s = LanguageMgr.getText("mini_game/tennis/help");
			}
			SetContent(s);
		}

		void SetContent(string s){
			txtContent.text = s;
		}

		// Update is called once per frame
		void Update () {
			
		}

		

		public override void show () {
				gameObject.SetActive(true);
				contentTrans.localScale = new Vector3(1,0,1);
				container.alpha = 0;
				// Opens in two stages: after a 0.2 s delay the background grows from zero height
				// over 0.3 s, then the container fades in over 0.3 s, so showCallBack fires about
				// 0.8 s after show.
				contentTrans.DOScaleY(1,0.3f).SetDelay(0.2f).SetEase(Ease.OutSine).OnComplete(() => {

					container.DOFade(1,0.3f).SetEase(Ease.InSine)
							 .OnComplete(()=>{
							 		showCallBack();
							 });

				});
				
				
				
		}

		public override void dismiss () {
			// Reverses show: fade out first, then collapse the height, then hideCallBack.
			container.DOFade(0,0.3f).SetEase(Ease.InSine)
							 .OnComplete(()=>{
									contentTrans.DOScaleY(0,0.3f).SetDelay(0.2f).SetEase(Ease.OutSine).OnComplete(() => {
											hideCallBack();
									});
				});
		}
}
