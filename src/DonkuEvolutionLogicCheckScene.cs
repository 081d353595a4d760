/*
 * Test scene for checking how feeding changes a pet's traits and when it evolves. Awake loads
 * static data, fills a pet dropdown and a food dropdown, and wires the feed and reset buttons.
 * changePet swaps in a new pet record and model. feed passes the chosen food to the pet and prints
 * its trait values. The pet's evolution event calls changePet again with the evolved form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DonkuEvolutionLogicCheckScene : FENSALIXScene
{
	List<McPetData> donkuList = new List<McPetData>();
	List<Food> foodList = new List<Food> ();
	private Dropdown dropLs_donku, dropLs_food;
	private Text text;
	private Button btnFeed, btnReset;
	private int selectFoodIndex ;
	private McPet currentPet;
	private GameObject currentDonku;

	void Awake()
	{
		StaticDataManager.Instance.initData ();
		donkuList = StaticDataManager.Instance.getAllDonkus ();
		foodList = StaticDataManager.Instance.getAllFoods ();
		text = this.GetComp<Text> ("Board/Text");
		List<Dropdown.OptionData> data = new List<Dropdown.OptionData> ();

		foreach (McPetData petdata in donkuList) {
			data.Add (new Dropdown.OptionData (petdata.Code));
		}
		dropLs_donku = this.GetComp<Dropdown>("Panel/Selection/DonkuSelection/Dropdown");
		dropLs_donku.options = data;
		dropLs_donku.onValueChanged.AddListener (
			delegate(int value) {
				changePet(donkuList[value]);
			}
		);

		List<Dropdown.OptionData> data2 = new List<Dropdown.OptionData> ();
        foreach (Food food in foodList)
        {
            ItemData itemData = StaticDataManager.Instance.GetItemData(food.ID);
            Debug.Log(itemData.ReferenceId);
            // Sprite names are the reference ID padded to three digits, so ReferenceId 7 gives
            // f007; each option gets its own Instantiate copy of the sprite.
            Sprite sprite = CCSpriteController.Instance.getSpriteByName(string.Format("f{0:000}", itemData.ReferenceId));
            data2.Add(new Dropdown.OptionData(itemData.Name, (Sprite)UnityEngine.Object.Instantiate(sprite)));
        }
		
		dropLs_food = this.GetComp<Dropdown>("Panel/Selection/FoodSelection/Dropdown");
		dropLs_food.options = data2;
		dropLs_food.onValueChanged.AddListener (
			delegate(int value) {
				selectFoodIndex = value;
			}
		);

		btnFeed = this.GetComp<Button>("Panel/BtnFeed");
		btnReset = this.GetComp<Button>("Panel/BtnReset");
		btnFeed.onClick.AddListener (
			delegate() {
			feed();
			}
		);
		btnReset.onClick.AddListener (
			delegate() {
				Reset();
			}
		);

	}
	void Start () {
	}
	void changePet(McPetData petdata)
	{
		if (currentDonku != null) {
			GameObject.Destroy (currentDonku);
			// The old pet is unsubscribed so its evolution no longer swaps the display.
			currentPet.OnEvolution -= OnEvolutionEvent;
		}

		// XP carries over from the previous pet, so an evolved or switched pet keeps its
		// experience; the first pet starts at 0.
		int exp = currentPet != null ? currentPet.XP : 0;
		currentPet = new McPet ();
		currentPet.PID = Convert.ToInt32 (petdata.Code);
		currentPet.XP = exp;
		currentPet.OnEvolution += OnEvolutionEvent;
		currentDonku = DonkuFactory.createDonku (Convert.ToInt32 (petdata.Code)).gameObject;

		currentDonku.transform.localEulerAngles = new Vector3 (0f, 180f, 0f);
		currentDonku.transform.localPosition = new Vector3 (0f, -1f, 3f);
		// Paused so the model's behavior component does not run during the check.
		currentDonku.GetComponent<RuntimeDonku> ().pauseBehavior ();
	}

	void Reset()
	{
		selectFoodIndex = 0;

		if (currentDonku != null) {
			GameObject.Destroy (currentDonku);
		}
		text.text = string.Empty;
	}

	void feed()
	{
		// A food index of 0 or -1 makes feeding a no-op, so the first food entry is treated as no
		// selection.
		if (selectFoodIndex == 0 || selectFoodIndex == -1) {
			return;
		}

		// Feeding before any pet is chosen creates one from the pet dropdown's current value.
		if (currentPet == null) {
			changePet (donkuList [dropLs_donku.value]);
		}
		currentPet.EatFood (foodList [selectFoodIndex]);
		text.text = string.Format(" Agreeableness : {0} \n Openness : {1} \n Conscientiousness : {2} \n Neuroticism : {3} \n Extraversion : {4} \n GrowthValue : {5}",
				currentPet.Kindness, currentPet.Creativity, currentPet.Leadership, currentPet.Endurance, currentPet.Sociability, currentPet.Growth);
	}
	public void OnEvolutionEvent(int currentPid, int evoledPid)
	{
		changePet (StaticDataManager.Instance.getPetModelTexture (evoledPid));
	}
	
	void Update () {
	}

	public override void onSceneLoaded(System.Collections.Generic.Dictionary<string, object> data)
	{
	}
}
