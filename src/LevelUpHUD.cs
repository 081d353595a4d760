/*
 * Plays a short level-up celebration for a pet: a particle burst at the pet's icon, the summed
 * coin and crystal rewards for the levels gained, and a coin or crystal effect. SetData reads the
 * pet's pending level-up entry from player data, totals rewards from static data and lifts the
 * icon's canvas above this HUD. Update closes the HUD after 4 seconds, and dismiss removes that
 * icon canvas and passes the pet UID to the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class LevelUpHUD : HUD
{
		public enum DisplayItem
		{
				Money = 0,
				Crystal = 1
		}

		private int _currentPetUID;
		private float time = 0f;
		private Image imgRewardMoney;
		private Image imgRewardGem;

		private Text txtLvUp;
		private Text txtRewardMoney;
		private Text txtRewardGem;

		private ParticleSystem[] allParticle;

		public delegate void OnDismiss (int petUID);

		private OnDismiss _onDismiss;

		[SerializeField]
		private ParticleSystem effIconLvUp;

		[SerializeField]
		private ParticleSystem effCrystal;

		[SerializeField]
		private ParticleSystem effMoney;
 
		public override void Awake ()
		{
				base.Awake ();
				txtLvUp = GetComp<Text> ("txtLevelUp");
				// Includes inactive children, so the effects that SetData switches on later also
				// get sorting values in Initlayer.
				allParticle = transform.GetComponentsInChildren<ParticleSystem> (true);
				_CanGroup = GetComponent<CanvasGroup> ();
				txtRewardMoney = GetComp<Text> ("txtLevelUp/RewardGroup/txtRewardMoney");
				imgRewardMoney = GetComp<Image> ("txtLevelUp/RewardGroup/txtRewardMoney/Image");
				txtRewardGem = GetComp<Text> ("txtLevelUp/RewardGroup/txtRewardGem");
				imgRewardGem = GetComp<Image> ("txtLevelUp/RewardGroup/txtRewardGem/Image");

		}

		public override void Start ()
		{
				base.Start ();
				Initlayer ();
				InitLang ();
		}

		void InitLang ()
		{
				txtLvUp.text = LanguageMgr.getText ("common/levelup");
		}

		void Initlayer ()
		{
				// Layering is relative to this HUD's canvas: the title text at +2 draws over the
				// particles and the pet icon at +1.
				Canvas c1 = txtLvUp.transform.GetComponent<Canvas> ();
				c1.overrideSorting = true;
				c1.sortingLayerName = canvas.sortingLayerName;
				c1.sortingOrder = canvas.sortingOrder + 2;

				foreach (ParticleSystem p in allParticle) {
						Renderer r = p.GetComponent<Renderer> ();
						r.sortingLayerName = canvas.sortingLayerName;
						r.sortingOrder = canvas.sortingOrder + 1;
				}
		}

		public void SetData (int petUID, RectTransform iconRt, int itemId, OnDismiss dismissCallback = null)
		{
				_currentPetUID = petUID;
				_onDismiss = dismissCallback;

				effIconLvUp.transform.position = iconRt.position;
				effIconLvUp.gameObject.SetActive (true);
				DisplayItem displayItem = DisplayItem.Money;

				if (itemId == (int)GPBoolID.PET_LVUP_CRYSTAL) {
						displayItem = DisplayItem.Crystal;
				}

				// Index 0 of the entry holds the pet's current level and index 1 the number of
				// levels gained.
				int[] showLvUpPetUIDDict = PlayerDataManager.Instance.PlayerData.showLvUpPetUID [petUID];

				int petCurrentLv = showLvUpPetUIDDict [0];
				int levelUpCount = showLvUpPetUIDDict [1];
				int totalMoney = 0;
				int totalCrystal = 0;

				for (int i = 0; i < levelUpCount; i++) {
						 
						// Rewards come from each newly reached level: current level 4 with 2
						// level-ups reads levels 5 and 6 and adds each Count to the money or
						// crystal total by its ItemId; other item IDs add nothing.
						LvUpRewardData data = StaticDataManager.Instance.GetLvUpRewardData (petCurrentLv + 1 + i);

						if (data.ItemId == (int)GPBoolID.PET_LVUP_MONEY) {
								totalMoney += data.Count;
						} else if (data.ItemId == (int)GPBoolID.PET_LVUP_CRYSTAL) {
								totalCrystal += data.Count;
						}

				}
 

				if (totalCrystal > 0) {
						txtRewardGem.gameObject.SetActive (true);
						txtRewardGem.text = string.Format ("+{0}", totalCrystal);

						imgRewardGem.sprite = CCSpriteController.Instance.getSpriteByName ("sp009");
				} else {
						txtRewardGem.gameObject.SetActive (false);
				}

				if (totalMoney > 0) {
						txtRewardMoney.gameObject.SetActive (true);
						txtRewardMoney.text = string.Format ("+{0}", totalMoney);
						imgRewardMoney.sprite = CCSpriteController.Instance.getSpriteByName ("sp002");
				} else {
						txtRewardMoney.gameObject.SetActive (false);
				}

				// The effect follows itemId, not the totals, so a crystal effect can show next to
				// a coin-only reward line.
				if (displayItem == DisplayItem.Crystal) {
						effCrystal.gameObject.SetActive (true);
						effMoney.gameObject.SetActive (false);
				} else if (displayItem == DisplayItem.Money) {
						effCrystal.gameObject.SetActive (false);
						effMoney.gameObject.SetActive (true);
				}

				// The icon sits outside this HUD, so its canvas overrides sorting to draw at +1
				// over the HUD's canvas; dismiss destroys it again.
				iconCan = Helper.GetOrAddComponent<Canvas> (iconRt);
				iconCan.overrideSorting = true;
				iconCan.sortingLayerName = canvas.sortingLayerName;
				iconCan.sortingOrder = canvas.sortingOrder + 1;
				 
				McAppController.instance.SEManager.PlaySE ("land_expand",true);

		}

		Canvas iconCan;
		void Update ()
		{
				time += Time.deltaTime;

				// time starts at 0 and is only ever increased, so the HUD closes 4 seconds after
				// its first frame.
				if (time >= 4) {
						dismiss ();
				}
		}
		CanvasGroup _CanGroup;
		public override void show ()
		{
				base.show ();
				DOVirtual.Float (0, 1, 0.2f, (v) => {
						_CanGroup.alpha = v;
				});
		}

		public override void dismiss ()
		{ 
				base.dismiss ();
			
				Destroy (iconCan);

				if (_onDismiss != null)
						_onDismiss (_currentPetUID);
		}
}
