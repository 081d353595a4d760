/*
 * Lists in-app purchase packs in a three-column grid and asks the player to confirm before buying
 * one. SetUiMode picks coin or gem packs, refills iapData with fixed price and amount pairs plus
 * the store IDs for the running platform, sets the title, and configures and reloads the GridView.
 * The grid then calls back into this class as its data source for item count, size and cell
 * content, and as its delegate for clicks; a confirmed click hands the chosen IapData to the store
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// One purchasable pack: id drives the icon name, iapID is the platform store product, money is the
/// amount of coins or gems granted and cost is the price shown.
/// </summary>
public class IapData
{
	public int id;
	public string iapID = string.Empty;
	public int money;
	public float cost;
}

public class IapHUD : HUD,IGridViewDataSourceDelegate, IGridViewDelegate
{
		public enum UiMode{
				Money,
				Gems
		}

		private GridView gridview;
		private Button btnClose;
		private List<IapData> iapData = new List<IapData>(); 


		private Text txtTitle;
		private UiMode mode;

		public override void Awake ()
		{
				base.Awake ();
				gridview = ShortCut.GetComp<GridView> (transform, "Bg/Container/Content/UI_GridView"); 
				btnClose = ShortCut.GetComp<Button> (transform, "Bg/Container/BtnClose");
				txtTitle = ShortCut.GetComp<Text> (transform, "Bg/Container/txtTitle");
		}

		public override void Start ()
		{
				base.Start ();
				btnClose.onClick.AddListener (delegate {
					McAppController.instance.SEManager.PlaySE("cancel");
						dismiss ();
				});
		}

		/// <summary>
		/// iapData is cleared before SetData appends the packs, so entries from earlier calls do
		/// not stay in the list.
		/// </summary>
		public void SetUiMode(UiMode mode){
			// Awake must have run first, since SetData writes txtTitle and InitGridView uses
			// gridview.
			this.mode = mode;
			iapData.Clear();
			SetData();
			InitGridView();
		}

		private void SetData() {
				if (mode == UiMode.Money) {
						IapData data1 = new IapData ();
						data1.id = 1;
						data1.cost = 0.99f;
						data1.money = 10000;

						IapData data2 = new IapData ();
						data2.id = 2;
						data2.cost = 4.99f;
						data2.money = 60000;


						IapData data3 = new IapData ();
						data3.id = 3;
						data3.cost = 9.99f;
						data3.money = 120000;

						IapData data4 = new IapData ();
						data4.id = 4;
						data4.cost = 20.99f;
						data4.money = 280000;

						// Every platform other than Android, the editor included, gets the iOS
						// product IDs.
						if(Application.platform == RuntimePlatform.Android){
						 	data1.iapID = Soomla.Store.AndroidAssets.MONEY_10K; 
						 	data2.iapID = Soomla.Store.AndroidAssets.MONEY_60K; 
						 	data3.iapID = Soomla.Store.AndroidAssets.MONEY_120K; 
						 	data4.iapID = Soomla.Store.AndroidAssets.MONEY_280K; 
						}
						else{
								data1.iapID = Soomla.Store.iOSAssets.MONEY_10K; 
						 		data2.iapID = Soomla.Store.iOSAssets.MONEY_60K; 
						 		data3.iapID = Soomla.Store.iOSAssets.MONEY_120K; 
						 		data4.iapID = Soomla.Store.iOSAssets.MONEY_280K; 
						}

						iapData.Add(data1);	
						iapData.Add(data2);	
						iapData.Add(data3);	
						iapData.Add(data4);	

						txtTitle.text = LanguageMgr.getText("common/iap/title");
				} else {
						IapData data1 = new IapData ();
						data1.id = 1;
						data1.cost = 4.99f;
						data1.money = 50;

						IapData data2 = new IapData ();
						data2.id = 2;
						data2.cost = 9.99f;
						data2.money = 125;

						IapData data3 = new IapData ();
						data3.id = 3;
						data3.cost = 24.99f;
						data3.money = 350;

						IapData data4 = new IapData ();
						data4.id = 4;
						data4.cost = 49.99f;
						data4.money = 800;

						IapData data5 = new IapData ();
						data5.id = 5;
						data5.cost = 99.99f;
						data5.money = 2000;


						if(Application.platform == RuntimePlatform.Android){
								data1.iapID = Soomla.Store.AndroidAssets.GEM_50; 
								data2.iapID = Soomla.Store.AndroidAssets.GEM_125; 
								data3.iapID = Soomla.Store.AndroidAssets.GEM_350; 
								data4.iapID = Soomla.Store.AndroidAssets.GEM_800; 
								data5.iapID = Soomla.Store.AndroidAssets.GEM_2000; 
						}
						else{
								data1.iapID = Soomla.Store.iOSAssets.GEM_50; 
								data2.iapID = Soomla.Store.iOSAssets.GEM_125; 
								data3.iapID = Soomla.Store.iOSAssets.GEM_350; 
								data4.iapID = Soomla.Store.iOSAssets.GEM_800; 
								data5.iapID = Soomla.Store.iOSAssets.GEM_2000; 
						}
						iapData.Add(data1);	
						iapData.Add(data2);	
						iapData.Add(data3);	
						iapData.Add(data4);	
						iapData.Add(data5);

						txtTitle.text = LanguageMgr.getText("common/iap/gemtitle");
				}
		
		}
 
		void InitGridView ()
		{
				gridview.setDataSourceDelegate (this);
				gridview.setGridViewDelegate (this);
				gridview.setEdgeFadeing (false);
				gridview.paddingSize = new Vector2 (20, 20);
				gridview.Direction = GridViewDirection.GridViewDirection_Vertical;
				gridview.Column = 3;
				gridview.EnableAutoScroll = true;

				// reloadData asks numberOfItems and gridViewDidCreateItem for content, so iapData
				// and mode must already be set when this runs.
				gridview.reloadData ();
		}

		public void gridViewItemDidLongPress (GridView gridview, GridViewItem cell, int idx)
		{

		}

		public void gridViewItemDidClick (GridView gridview, GridViewItem cell, int idx, Vector2 offset)
		{
				if (idx < iapData.Count) {
						
						McAppController.instance.SEManager.PlaySE("button_click");

						string s;

						if(mode == UiMode.Gems){
								s = " "+LanguageMgr.getText("common/gems");
						}
						else{
								s = " "+LanguageMgr.getText("common/coins");
						}

					 
						// The message shows the amount with its unit word, for example 125
						// followed by the localized gems word for the second gem pack; the alert
						// offers true and false buttons.
						HUD hud = HUDController.createHUD(string.Empty, string.Format(LanguageMgr.getText("common/alert/iap/001"), iapData[idx].money + s),HUD.HUDType.kTrueFalse);
						// idx is captured and iapData is indexed only when the true button is
						// pressed, so the pack passed to buyItem is whatever sits at that position
						// at that moment.
						hud.OnAlertButtonDidClickEvent += delegate (HUD name,int button) {
								if (button == (int)HUD.HUDButtonType.kBtnTrue) {
			 
										Soomla.Store.IAPMgr.instance().buyItem(iapData[idx]);
										 
								}
						};

						
						HUDController.Instance.pushHUD(hud, true);
				}
		}

		public void gridViewDidUpdateCell (GridView gridview, GridViewItem cell, int idx, Vector2 offset)
		{

		}

		public Vector2 gridViewDidCreateItemSize (GridView gridview)
		{
				return new Vector2 (150, 250);
		}

		public GridViewItem gridViewDidCreateItem (GridView gridview, int idx)
		{
				// Reuses a recycled cell from the grid when one is available and loads a new one
				// from the IapItemGrid prefab otherwise; the cast expects recycled cells to be
				// UIiapItemGrid.
				UIiapItemGrid item = (UIiapItemGrid)gridview.dequeGridItem ();

				if (item == null) {
						item = Instantiate (Resources.Load<UIiapItemGrid> ("Prefab/IapItemGrid"));
				}
 

				if (idx < iapData.Count) {
						item.setCost(iapData[idx].cost);

						if (mode == UiMode.Money) {
								item.setName (string.Format("{0} {1}",iapData[idx].money,LanguageMgr.getText("common/coins")));
								// Sprite names count from zero: coin pack id 1 gives
								// ui_home_shop_coin00 and gem pack id 5 gives
								// ui_home_shop_diamond04.
								item.setSprite ("ui_home_shop_coin0"+(iapData[idx].id -1)); 
						} else {
								item.setName (string.Format("{0} {1}",iapData[idx].money,LanguageMgr.getText("common/gems")));
								item.setSprite ("ui_home_shop_diamond0"+(iapData[idx].id -1)); 
						}

				}

				return item;
		}

		public int numberOfItems (GridView gridveiew)
		{ 
				// The grid's item count: 4 for coins and 5 for gems after SetUiMode, and 0 before
				// it is first called.
				return iapData.Count;
		}

		void Update () { 

		}
}
