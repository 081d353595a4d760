/*
 * Edits the player's name, sex, age group, height and weight. setProfile fills the fields from
 * stored values, and the next button validates them with checkVaildValue; on success it raises
 * OnAlertButtonDidClickEvent with the true button before dismissing, so a listener can read the
 * entries back through getContent. show and dismiss fade the whole HUD in and out through
 * canvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;


public class PlayerProfileHUD:HUD
{
		private Text txtYourName;
		private InputField tfName;
		private Text txtMale, txtFemale;
		private Text txtChild, txtAdult;
		private Text txtHeight, txtWeight;
		private InputField tfWeight, tfHeight;
		private Button btnNext;
		private Text txtNext;

		private Button btnClose;
		private Toggle tgMale, tgFemale, tgElder, tgChild;
		private RectTransform container;

		public override void Awake ()
		{
		    
			container  = GetComp<RectTransform>("Bg/Container");
			tgMale = GetComp<Toggle>("Bg/Container/Toggles/Sex/Group/Male");
			tgMale.onValueChanged.AddListener(delegate (bool b) {
				McAppController.instance.SEManager.PlaySE("button_click");
			});

			tgFemale = GetComp<Toggle>("Bg/Container/Toggles/Sex/Group/Female");

			// The age toggles sit under the Male and Female child names of the Age group: the
			// first is the child option, the second the adult option.
			tgChild = GetComp<Toggle>("Bg/Container/Toggles/Age/Group/Male");
			tgChild.onValueChanged.AddListener(delegate (bool b) {
				McAppController.instance.SEManager.PlaySE("button_click");
			});

			tgElder = GetComp<Toggle>("Bg/Container/Toggles/Age/Group/Female");

			txtYourName = GetComp<Text>("Bg/Container/Name/Text");
			tfName = GetComp<InputField>("Bg/Container/Name/InputField");
			tfName.onEndEdit.AddListener(delegate (string a) {
				restPosition();	
			});

			txtMale = GetComp<Text>("Bg/Container/Toggles/Sex/Group/Male/Text");
			txtFemale = GetComp<Text>("Bg/Container/Toggles/Sex/Group/Female/Text");
			txtChild = GetComp<Text>("Bg/Container/Toggles/Age/Group/Male/Text");
			txtAdult = GetComp<Text>("Bg/Container/Toggles/Age/Group/Female/Text");
			txtHeight = GetComp<Text>("Bg/Container/Height/Text");
			txtWeight = GetComp<Text>("Bg/Container/Weight/Text");
			tfWeight = GetComp<InputField>("Bg/Container/Weight/InputField");
			tfHeight = GetComp<InputField>("Bg/Container/Height/InputField");
			tfHeight.onEndEdit.AddListener(delegate (string a) {
				restPosition();	
			});
			tfWeight.onEndEdit.AddListener(delegate (string a) {
				restPosition();	
			});
			txtNext = GetComp<Text>("Bg/BtnCredit/Text");
			btnNext = GetComp<Button>("Bg/BtnCredit");
			btnNext.onClick.AddListener(delegate  {
				McAppController.instance.SEManager.PlaySE("button_click");

			    if (checkVaildValue()) {
			        // The listener runs before dismiss starts its fade, so getContent still reads
			        // the entered values.
			        OnAlertButtonDidClickEvent(this, (int)HUD.HUDButtonType.kBtnTrue);
					dismiss();
			    }    
					
			});

			
			base.Awake ();
		}

		public override void Start ()
		{
			base.Start ();
			txtYourName.text = LanguageMgr.getText("common/profile/name").ToUpper();
			txtChild.text = LanguageMgr.getText("common/profile/agegroup/child")+"\n( 2 - 17)";
			txtAdult.text = LanguageMgr.getText("common/profile/agegroup/adult")+"\n( 18+)";
			txtHeight.text  = LanguageMgr.getText("common/profile/height");
			txtWeight.text = LanguageMgr.getText("common/profile/weight");
			txtMale.text = LanguageMgr.getText("common/profile/male");
			txtFemale.text = LanguageMgr.getText("common/profile/female");
			txtNext.text =  LanguageMgr.getText("common/next");
		}

		public Dictionary<string,object> getContent() {
			// Values are boxed for the caller: sex is 1 for male and 0 otherwise, age is 18 when
			// the child toggle is on and 25 otherwise, and height and weight stay as raw text.
			// ProfileHUD unboxes sex and age with int casts, so they have to stay int.
			return Utils.dictionaryWithKeyValues("sex",tgMale.isOn?1:0,"name",tfName.text,"weight",tfWeight.text,"height",tfHeight.text,"age",tgChild.isOn?18:25);
		}

		public void restPosition() {
		}

		public void moveToTop() {
		}

	 	public void setProfile(string name,float w,float h,int sex,int age) {
			tfName.text = name;
			tfHeight.text = h.ToString();
			tfWeight.text = w.ToString();
			// Sex 1 turns the male toggle on and any other value selects female; age 18 selects
			// child and any other value adult, matching the 18 and 25 that getContent writes.
			tgMale.isOn = sex == 1?true:false;
			tgFemale.isOn = sex == 1?false:true;
			tgChild.isOn = age ==18?true:false;
			tgElder.isOn = age ==18?false:true;
		}

		private bool checkVaildValue() {
			// Checks run in order and stop at the first failure, each pushing one confirm alert:
			// empty name, empty height, empty weight, then weight between 5 and 200, then height
			// between 10 and 250.
			if (string.IsNullOrEmpty(tfName.text)) {
				HUD hud = HUDController.createHUD(string.Empty,LanguageMgr.getText("common/alert/101"),HUD.HUDType.kConfirm);
				hud.push(true);
				return false;
			}
			
			if (string.IsNullOrEmpty(tfHeight.text)) {
				HUD hud = HUDController.createHUD(string.Empty,LanguageMgr.getText("common/alert/102"),HUD.HUDType.kConfirm);
				hud.push(true);
				return false;
			}
			
			if (string.IsNullOrEmpty(tfWeight.text)) {
				HUD hud = HUDController.createHUD(string.Empty,LanguageMgr.getText("common/alert/103"),HUD.HUDType.kConfirm);
				hud.push(true);
				return false;
			}


			// Parsed with the current culture; text that is not a number counts as out of range.
			float weight, height;
			if (!float.TryParse(tfWeight.text, out weight) || !Compare.InBetween<float>(weight,5.0f,200f)) {
				HUD hud = HUDController.createHUD(string.Empty,string.Format(LanguageMgr.getText("common/alert/100"),LanguageMgr.getText("common/profile/weight")),HUD.HUDType.kConfirm);
				hud.push(true);
				return false;
			}
			
			if (!float.TryParse(tfHeight.text, out height) || !Compare.InBetween<float>(height,10f,250f)) {
				HUD hud = HUDController.createHUD(string.Empty,string.Format(LanguageMgr.getText("common/alert/100"),LanguageMgr.getText("common/profile/height")),HUD.HUDType.kConfirm);
				hud.push(true);
				return false;
			}

			return true;
	}

		void Update ()
		{
		}

		public override void show ()
		{
			gameObject.SetActive(true);
			// alpha is reset to 0 on each show so the 0.3 s fade starts from invisible;
			// showCallBack runs only after the fade ends.
			canvasGroup.alpha = 0;
			canvasGroup.DOFade(1,0.3f).SetEase(Ease.InSine)
					.OnComplete(()=>{
							showCallBack();
					});
		}

		public override void dismiss ()
		{
			// hideCallBack waits until the 0.3 s fade-out has finished.
			canvasGroup.DOFade(0,0.3f).SetEase(Ease.OutSine)
					.OnComplete(()=>{
							hideCallBack();
					});
		}
}
