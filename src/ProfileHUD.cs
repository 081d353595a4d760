/*
 * Shows a player's profile panel with a title row and a text body, and opens the profile editor
 * from its edit button. The edit handler creates a PlayerProfileHUD and fills it from the stored
 * PlayerProfile. When the editor reports its next button, the handler copies the entries back,
 * raises the change event, saves and requests an upload. show and dismiss animate the panel in two
 * stages.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProfileHUD : HUD
{
		private Text txtContent;
		private McButton btnEdit;
		private Button btnClose;

		private Text txtEdit;
		private ProfileTitle profileTitle;

		RectTransform  contentTrans;
 
		CanvasGroup container;

		public override void Awake ()
		{
				contentTrans = GetComp<RectTransform> ("Bg");
				container = GetComp<CanvasGroup> ("Bg/Container/");
				profileTitle = GetComp<ProfileTitle>("Bg/Container/Top");
				txtContent = GetComp<Text>("Bg/Container/Middle/Text");
				btnEdit = GetComp<McButton> ("Bg/Container/Top/BtnEdit");
				txtEdit = GetComp<Text> ("Bg/Container/Top/BtnEdit/Text");
				btnClose = GetComp<Button> ("Bg/Container/BtnClose");

				btnClose.onClick.AddListener(() => {
					McAppController.instance.SEManager.PlaySE("cancel");
						dismiss();
				});

				btnEdit.AddOnClickListener(delegate (FENSALIXButtonBase a) {
						McAppController.instance.SEManager.PlaySE("button_click");

						// Created as a custom HUD named PlayProfileHUD; the cast throws if that
						// HUD is not a PlayerProfileHUD.
						PlayerProfileHUD addProfileHUD = (PlayerProfileHUD)HUDController.createHUD(string.Empty,string.Empty,"PlayProfileHUD",HUDType.kCustom);
 
						PlayerProfile profile = PlayerDataManager.Instance.PlayerProfile;
						addProfileHUD.setProfile(profile.Name,profile.Weight,profile.Height,profile.Sex,profile.AgeGroup);
						// Assigned with =, replacing any listener already on the editor; the
						// button value is not checked because the editor raises this only after
						// its checks pass.
						addProfileHUD.OnAlertButtonDidClickEvent = (HUD b,int button) => {
								 
								var profileInfo = addProfileHUD.getContent();
								// Direct int casts work because getContent stores sex and age as
								// boxed ints; height and weight arrive as text and go through
								// Convert.ToSingle.
								int s1Int = (int) profileInfo["sex"];
								int s3Int = (int) profileInfo["age"];
								string  s4Str = (string) profileInfo["name"];
								var s4fl = System.Convert.ToSingle(profileInfo["height"]);
								var s5fl = System.Convert.ToSingle(profileInfo["weight"]);

								PlayerDataManager.Instance.PlayerProfile.Name = s4Str;        
								PlayerDataManager.Instance.PlayerProfile.Sex = s1Int;
								PlayerDataManager.Instance.PlayerProfile.AgeGroup = s3Int;
								PlayerDataManager.Instance.PlayerProfile.Height = s4fl;
								PlayerDataManager.Instance.PlayerProfile.Weight = s5fl;
 
								// Every field is set before the change event fires, so listeners
								// see the complete new profile; saving and the upload request
								// follow.
								PlayerDataManager.Instance.PlayerProfile.OnPlayerProfileChangedEvent();
								PlayerDataManager.Instance.save();
								APIManager.getInstance().requestUploadProfile();
						};

						HUDController.Instance.pushHUD(addProfileHUD, true);
						
				});
				
				base.Awake ();
		}

		public override void Start ()
		{
				base.Start ();
				txtEdit.text = LanguageMgr.getText ("common/edit");
		}

		void Update ()
		{
		}

		public void setTitles(string left,string center, string right) {
			profileTitle.setTitles(left,center,right);
		}

		public void setName(string name) {
			profileTitle.setName(name);
		}

		public void setContent(string st) {
			txtContent.text = st;
		}

		public override void show ()
		{
				gameObject.SetActive (true);
				contentTrans.localScale = new Vector3 (1, 0, 1);
				container.alpha = 0;
				contentTrans.DOScaleY (1, 0.3f).SetDelay (0.2f).SetEase (Ease.OutSine).OnComplete (() => {
						
						container.DOFade (1, 0.3f).SetEase (Ease.InSine)
								.OnComplete (() => {
										showCallBack();
								});
 
				});



		}

		public override void dismiss ()
		{
				container.DOFade (0, 0.3f).SetEase (Ease.InSine)
								.OnComplete (() => {
										contentTrans.DOScaleY (0, 0.3f).SetDelay (0.2f).SetEase (Ease.OutSine).OnComplete (() => {
												hideCallBack();
										});
								});
		}
}
