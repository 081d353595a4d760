/*
 * Runs the drag-and-throw food screen. fillFood drops up to five 2D food sprites for the selected
 * inventory item into a container. A touch grabs the first sprite it hits, a drag moves it and
 * records position samples, and a release either throws it into the 3D world as a flick or hands
 * it back to its physics. Throwing removes one unit per sprite from the inventory, and the
 * container is refilled once it is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FeedPetLayer : DonkuSubLayer
{
	/// <summary>
	/// A timestamped drag position used to measure flick speed on release.
	/// </summary>
	private class Touch
	{
		private float time;

		private Vector2 pos;

		public float Time
		{
			get
			{
				return time;
			}
			set
			{
				time = value;
			}
		}

		public Vector2 Pos
		{
			get
			{
				return pos;
			}
			set
			{
				pos = value;
			}
		}

		public Touch(Vector2 t, float touchTime)
		{
			time = touchTime;
			pos = t;
		}
	}

	private UICustomButtonBase btnBack;

	private RectTransform containner;

	private Image imgPlate;

	private bool isDraging;

	private float startTime;

	private List<PetFood2D> currentItem = new List<PetFood2D>();

	private List<PetFood2D> selectedItem = new List<PetFood2D>();

	/// <summary>
	/// Drag samples of the current gesture, oldest first. It is cleared on each release.
	/// </summary>
	private List<Touch> dragedPosition = new List<Touch>();

	private Vector2 startPos = Vector2.zero;

	private ItemInstance selectedItemInstance;

	private Vector3 lastAccel = Vector3.zero;

	/// <summary>
	/// Per-axis multipliers for the throw vector. All three are 1, so the velocity passes through
	/// unchanged.
	/// </summary>
	private readonly Vector3 NORMAL_THROW_WEIGHT = Vector3.one;

	private void Awake()
	{
		base.Awake();
		imgPlate = GetComp<Image>("Image");
		btnBack = GetComp<UICustomButtonBase>("BtnBack");
		containner = GetComp<RectTransform>("Containner");
		btnBack.SetOnClickCallback(delegate
		{
			GameWorld.Instance.Pet.DisplayNew.IsCalled = false;
			back();
		});
	}

	private void Start()
	{
	}

	/// <summary>
	/// Turns off multi-touch while feeding so that only one touch stream drives the throw.
	/// </summary>
	public override void show()
	{
		base.show();
		Input.multiTouchEnabled = false;
		GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFeed;
	}

	public override void back()
	{
		base.back();
		GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFarm;
	}

	private void Update()
	{
		lastAccel = Input.acceleration;
	}

	/// <summary>
	/// Only refills food. Existing sprites are kept if any remain.
	/// </summary>
	public override void reset()
	{
		fillFood();
	}

	/// <summary>
	/// Spawns count sprites at a random x within ±320, stacked from y 640 upward in steps of 50, so
	/// they fall in one after another.
	/// </summary>
	private void createItem(int id, int count)
	{
		for (int i = 0; i < count; i++)
		{
			PetFood2D petFood2D = (PetFood2D)UnityEngine.Object.Instantiate(Resources.Load("Prefab/Food2D", typeof(PetFood2D)));
			petFood2D.setSprite(UnityEngine.Object.Instantiate(CCSpriteController.Instance.getSpriteByName($"f{id:000}")));
			petFood2D.rectTransform.SetParent(containner, false);
			float posX = UnityEngine.Random.Range(-320f, 320f);
			petFood2D.rectTransform.anchoredPosition = new Vector2(posX, 640 + i * 50);
			currentItem.Add(petFood2D);
		}
	}

	private void cleanItem()
	{
		foreach (PetFood2D item in currentItem)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		currentItem.Clear();
	}

	/// <summary>
	/// The selected item comes from the scene data. fillFood and the throw logic dereference
	/// selectedItemInstance, so it must be present.
	/// </summary>
	public override void onSceneLoaded(Dictionary<string, object> data)
	{
		object value = null;
		if (data.TryGetValue("selectedItem", out value))
		{
			selectedItemInstance = (ItemInstance)value;
		}
	}

	/// <summary>
	/// Turns left mouse button down, held and up into the matching touch events.
	/// </summary>
	public void onHandleTouchDebug()
	{
		RectTransformUtility.ScreenPointToLocalPointInRectangle(containner, Input.mousePosition, CanvasContainer.worldCamera, out Vector2 localPoint);
		if (Input.GetMouseButtonDown(0))
		{
			DidReceivedInput(InputManager.InputControl.kInputTouchDown, localPoint);
		}
		if (Input.GetMouseButton(0))
		{
			DidReceivedInput(InputManager.InputControl.kInputDraging, localPoint);
		}
		if (Input.GetMouseButtonUp(0))
		{
			DidReceivedInput(InputManager.InputControl.kInputReleaseTouch, localPoint);
		}
	}

	public override void DidReceivedInput(InputManager.InputControl control, Vector2 screenPos, Dictionary<string, object> data = null)
	{
		RuntimeDonku pet = GameWorld.Instance.Pet;
		if (pet == null)
		{
			return;
		}
		DonkuCommonBehavior displayNew = pet.DisplayNew;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(containner, screenPos, CanvasContainer.worldCamera, out Vector2 localPoint);
		switch (control)
		{
		// Only the first sprite under the touch is grabbed. Its physics is disabled while held,
		// and the pet looks at a world point 1.5 units in front of the camera.
		case InputManager.InputControl.kInputTouchDown:
			foreach (PetFood2D item in currentItem)
			{
				if (!item.checkHit(localPoint))
				{
					continue;
				}
				item.disablePhysic(true);
				selectedItem.Add(item);
				startTime = Time.time;
				startPos = localPoint;
				isDraging = true;
				Vector3 vector = Helper.ScreenToWorldPoint(Camera.main, new Vector2(screenPos.x, screenPos.y), 1.5f);
				Debug.DrawLine(vector, Vector3.one, Color.green, 2f);
				float num = pet.calculateDistance(Camera.main.transform.position);
				// A baby pet jumps toward the food only if it is in front of the player or
				// standing idle and closer than 2.4 units to the camera.
				if (PlayerDataManager.Instance.PlayerData.CurrentPet.growthState == McPetDef.McPetGrowthState.Baby && Compare.In(displayNew.State, DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_PLAYER, DonkuCommonBehavior.BehaviorState.IDLE_STAND) && num < 2.4f)
				{
					displayNew.GetAnimatorController().SetAnimatorConditionBool("isJumping", true);
				}
				displayNew.setItemLookingAtPosition(vector);
				Debug.Log("display.setItemLookingAtPosition " + vector);
				displayNew.IsLookingPlayerHand = true;
				break;
			}
			break;
		case InputManager.InputControl.kInputDraging:
			{
				// Every held sprite follows the pointer. A sample is recorded only once the
				// pointer is more than 20 units from startPos, so tiny wobbles don't count as a
				// flick.
				float value = Vector2.Distance(screenPos, startPos);
				foreach (PetFood2D item2 in selectedItem)
				{
					item2.rectTransform.anchoredPosition = localPoint;
					Vector3 vector2 = Helper.ScreenToWorldPoint(Camera.main, new Vector2(screenPos.x, screenPos.y), 1.5f);
					Debug.DrawLine(vector2, Vector3.one, Color.yellow, 2f);
					vector2.y -= 0.15f;
					Debug.DrawLine(vector2, Vector3.up, Color.red, 2f);
					displayNew.setItemLookingAtPosition(vector2);
				}
				if (Mathf.Abs(value) > 20f)
				{
					dragedPosition.Add(new Touch(localPoint, Time.time));
				}
				break;
			}
		case InputManager.InputControl.kInputReleaseTouch:
		{
			if (selectedItem.Count <= 0)
			{
				break;
			}
			if (PlayerDataManager.Instance.PlayerData.CurrentPet.growthState == McPetDef.McPetGrowthState.Baby)
			{
				displayNew.GetAnimatorController().SetAnimatorConditionBool("isJumping", false);
			}
			displayNew.IsLookingPlayerHand = false;
			float time = Time.time;
			// analyze returns null for releases on the plate or short drags. The else branch then
			// lets the sprites fall back under physics.
			Touch touch = analyze(localPoint, time);
			if (touch != null)
			{
				Vector2 a = localPoint - touch.Pos;
				float num2 = time - touch.Time;
				// Velocity is measured in reference-resolution diagonals per second and capped at
				// magnitude 7. For example, with a diagonal of 2000, moving 1000 units in 0.25 s
				// gives 2. Screen x and y turn into the camera's right and up axes, and y also
				// adds forward motion, so upward flicks travel into the scene.
				float num3 = (float)System.Math.Sqrt(System.Math.Pow(CanvasContainer.gameObject.GetComponent<CanvasScaler>().referenceResolution.x, 2.0) + (double)Mathf.Pow(CanvasContainer.gameObject.GetComponent<CanvasScaler>().referenceResolution.y, 2f));
				Vector2 vector3 = a / num2 / num3;
				vector3 = ((!(vector3.magnitude > 7f)) ? vector3 : (vector3.normalized * 7f));
				Vector3 a2 = Camera.main.transform.rotation * new Vector3(vector3.x * NORMAL_THROW_WEIGHT.x, vector3.y * NORMAL_THROW_WEIGHT.y, 0f) + Camera.main.transform.rotation * Vector3.forward * vector3.y * NORMAL_THROW_WEIGHT.z;
				foreach (PetFood2D item3 in selectedItem)
				{
					// Each thrown sprite spawns one world food item and removes one unit of the
					// selected item from the inventory.
					GameWorld.Instance.thrownFoodToWorld(StaticDataManager.Instance.GetItemData(selectedItemInstance.id), a2, Camera.main.ScreenToWorldPoint(new Vector3(localPoint.x, Screen.height, 1f)));
					PlayerInventory.Instance.AddItem(selectedItemInstance.id, -1);
					currentItem.Remove(item3);
					UnityEngine.Object.Destroy(item3.gameObject);
				}
			}
			else
			{
				foreach (PetFood2D item4 in selectedItem)
				{
					item4.disablePhysic(false);
				}
			}
			// Runs after a throw or a drop. It refills only if the throw emptied the container.
			fillFood();
			selectedItem.Clear();
			dragedPosition.Clear();
			break;
		}
		}
	}

	/// <summary>
	/// Looks for the newest sample farther than one eighth of the reference diagonal from the
	/// release point. The scan runs from the newest index down to, but not including, max(1, count
	/// - 10). With 15 samples it checks indices 14 to 6. With 5 samples it checks 4 to 2. Samples 0
	/// and 1 are never checked.
	/// </summary>
	private Touch analyze(Vector2 lastpos, float lastTime)
	{
		if (touchThePlate(lastpos))
		{
			return null;
		}
		int minIndex = 0;
		float diagonal = (float)System.Math.Sqrt(System.Math.Pow(CanvasContainer.gameObject.GetComponent<CanvasScaler>().referenceResolution.x, 2.0) + (double)Mathf.Pow(CanvasContainer.gameObject.GetComponent<CanvasScaler>().referenceResolution.y, 2f));
		minIndex = ((dragedPosition.Count - 10 <= 1) ? 1 : (dragedPosition.Count - 10));
		for (int i = dragedPosition.Count - 1; i > minIndex; i--)
		{
			float distance = Vector2.Distance(dragedPosition[i].Pos, lastpos);
			if (distance > diagonal / 8f)
			{
				return dragedPosition[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The x range is centred on the plate's anchored position. The y range runs from that position
	/// up by the plate's height.
	/// </summary>
	private bool touchThePlate(Vector2 pos)
	{
		if (pos.x >= imgPlate.rectTransform.anchoredPosition.x - imgPlate.rectTransform.rect.width / 2f && pos.x <= imgPlate.rectTransform.anchoredPosition.x + imgPlate.rectTransform.rect.width / 2f && pos.y <= imgPlate.rectTransform.anchoredPosition.y + imgPlate.rectTransform.rect.height && pos.y >= imgPlate.rectTransform.anchoredPosition.y)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Spawns a batch only when the container is empty: 5 if at least 5 are owned, otherwise
	/// quantity % 5, which is the quantity itself. For example, 12 gives 5, 3 gives 3 and 0 gives
	/// none.
	/// </summary>
	private void fillFood()
	{
		if (currentItem.Count == 0)
		{
			int count = ((selectedItemInstance.quantity / 5 > 0) ? 5 : (selectedItemInstance.quantity % 5));
			ItemData itemData = StaticDataManager.Instance.GetItemData(selectedItemInstance.id);
			createItem(itemData.ReferenceId, count);
		}
	}

	private bool checkEnoughFood(int count)
	{
		if (selectedItemInstance.quantity - count < 0)
		{
			return false;
		}
		return true;
	}

	public override void dismiss()
	{
		selectedItemInstance = null;
		cleanItem();
		Input.multiTouchEnabled = true;
		base.dismiss();
	}
}
