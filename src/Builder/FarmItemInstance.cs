/*
 * Places one buildable item on a grid farm and lets the player select, drag, rotate, apply or
 * revert where it sits. Init spawns the template prefab as child content, hooks it to the
 * manager's raycast camera for hit and drag callbacks, and hands its cells to the manager. Edits
 * change only the pending newX, newY and newRotation. Apply copies them into x, y and quadrant
 * when the manager reports no overlap, and Revert restores the committed values. Coroutines
 * animate transparency and show/hide scale, and save, load and interaction calls go to an
 * IFarmHandler found on the content, if any.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace Builder
{
	public class FarmItemInstance : MonoBehaviour, IFarmHandler
	{
		[SerializeField]
		FarmItemTemplate template;

		[SerializeField]
		int x;

		[SerializeField]
		int y;

		[SerializeField]
		int quadrant;

		[SerializeField]
		int id;

		[SerializeField]
		Renderer highlightIndicator;

		[SerializeField]
		GameObject pointerIndicator;

		ColliderHandler colliderHandler;

		Transform contentTransform;

		bool initialized = false;

		bool selected = false;

		bool overlapState = false;

		bool dragMode = false;

		bool dragging = false;

		/// <summary>
		/// -2 means no touch is tracked. OnHit stores a touch id here, OnDrag ignores every other
		/// touch, and EndTouch resets the value.
		/// </summary>
		int touchingId = -2;

		/// <summary>
		/// Pending placement, changed by dragging and rotating. x, y and quadrant keep the
		/// committed values until Apply copies these over.
		/// </summary>
		int newX;
		int newY;
		int newRotation;

		Vector3 startDragPosition;
		Vector3 dragOffset;

		long startTouchingTime;

		/// <summary>
		/// Measured in DateTime ticks of 100 ns each, so 5,000,000 ticks is half a second of
		/// holding.
		/// </summary>
		const long holdTime = 5000000;

		float currentAlpha = 1, targetAlpha = 1;

		float targetScale = 1;
		float currentScale = 1;
		BoxCollider contentCollider;

		IFarmHandler farmHandler;

		readonly HashSet<Material> outlineMaterials = new HashSet<Material>();
		readonly Dictionary<Material, MaterialState> standardMaterials = new Dictionary<Material, MaterialState>();
		readonly HashSet<Component> handledComponents = new HashSet<Component>();
		Plane floor;

		AbstractBuilderManager _farmManager;
		public AbstractBuilderManager farmManager {
			get {
				return _farmManager;
			}
			// Moves the drag-start and drag-end listeners from the old manager to the new one.
			// Assigning the same manager returns early, so listeners are never added twice.
			set {
				if (_farmManager == value) {
					return;
				}

				if (_farmManager != null) {
					_farmManager.OnStartDragged.RemoveListener(OnStartDrag);
					_farmManager.OnEndDragged.RemoveListener(OnEndDrag);
				}

				_farmManager = value;

				if (_farmManager != null) {
					_farmManager.OnStartDragged.AddListener(OnStartDrag);
					_farmManager.OnEndDragged.AddListener(OnEndDrag);
				}
			}
		}

		public Transform ContentTransform {
			get {
				return contentTransform;
			}
		}

		public FarmItemTemplate Template {
			get {
				return template;
			}
		}

		public IFarmHandler Handler {
			get {
				return farmHandler;
			}
		}

		private static long CurrentTicks {
			get {
				return System.DateTime.UtcNow.Ticks;
			}
		}

		public int X {
			get {
				return x;
			}
		}

		public int Y {
			get {
				return y;
			}
		}

		public Coordinate2D coord {
			get {
				return new Coordinate2D(x, y);
			}
		}

		/// <summary>
		/// Odd rotations swap the footprint. For example, a template 3 wide and 1 deep at
		/// newRotation 1 gives width 1 and depth 3. This reads the pending rotation, not the
		/// committed quadrant.
		/// </summary>
		public int TransformedWidth {
			get {
				return newRotation % 2 == 0 ? template.Width : template.Depth;
			}
		}

		public int TransformedDepth {
			get {
				return newRotation %2 == 0 ? template.Depth : template.Width;
			}
		}

		public int Quadrant {
			get {
				return quadrant;
			}
		}

		public int Id {
			get {
				return id;
			}
		}

		public bool OverlapState {
			get {
				return overlapState;
			}
		}

		public int InteractionsCount {
			get {
				return farmHandler == null ? 0 : farmHandler.InteractionsCount;
			}
		}

		/// <summary>
		/// Uses integer halving: x 5 with transformed width 3 gives 5 - 1 = 4.
		/// </summary>
		public Coordinate2D Corner1 {
			get {
				return new Coordinate2D(x - TransformedWidth / 2, y - TransformedDepth / 2);
			}
		}

		public bool IsDragging {
			get { 
				return dragging;
			}
		}

		void Awake()
		{
			DontDestroyOnLoad (gameObject);
		}

		/// <summary>
		/// Reacts only when the manager is dragging this item. Outside create mode, the committed
		/// cells are handed back through PopCoordinates before dragging, and OnEndDrag puts the
		/// committed x, y and quadrant back.
		/// </summary>
		void OnStartDrag () {
			if (_farmManager.DraggingItemId == id) {
				if (!_farmManager.CreateMode) {
					_farmManager.PopCoordinates (template, new Coordinate2D (x, y), quadrant);
				}
				dragMode = true;
				UpdateOverlapState ();
			}
		}

		void OnEndDrag () {
			if (dragMode) {
				_farmManager.PutCoordinates (template, new Coordinate2D (x, y), quadrant);
			}
			dragMode = false;
		}

		/// <summary>
		/// highlightIndicator must be assigned, because it is reparented under the content with no
		/// null check. initialized is set before SetOutlineSize, Rotate and SetPosition, since
		/// those return early while it is false. The forced flags make them apply even when the
		/// pending values already equal the arguments, for example zero.
		/// </summary>
		public void Init(AbstractBuilderManager parent, FarmItemTemplate template, int id, int x, int y, int quadrant)
		{
			farmManager = parent;
			this.template = template;
			this.id = id;
			this.x = x;
			this.y = y;
			this.quadrant = quadrant;

			// Passing false keeps the item's local transform values under the new parent.
			transform.SetParent (parent.transform, false);

			if (!_farmManager.CreateMode) {
				parent.PutCoordinates (template, new Coordinate2D (x, y), quadrant);
			}

			var content = Instantiate(template.Prefab);

			contentTransform = content.transform;
			contentTransform.SetParent (transform, false);

			outlineMaterials.Clear();
			standardMaterials.Clear ();

			handledComponents.Clear();
			handledComponents.UnionWith (content.DeepGetComponents<ParticleSystem> ());
			handledComponents.UnionWith (content.DeepGetComponents<Light> ());

			// The highlight is sized from half the BoxCollider size. The Grid's area extents are
			// used only when there is no collider, and with neither, the bounds stay zero.
			Vector3 bounds = Vector3.zero;

			contentCollider = content.GetComponent<BoxCollider> ();
			if (contentCollider) {
				bounds = contentCollider.size / 2;
			}

			var grid = content.GetComponent<Grid> ();
			if (grid) {
				grid.enabled = false;
				if (!contentCollider) {
					bounds = grid.GridArea.extents;
				}
			}

			var t = highlightIndicator.transform;

			t.SetParent (content.transform, false);
			t.localPosition = Vector3.up * 0.01f;
			// Scales to 20% of the half-extent on x and z. For example, a collider size of (4, 1,
			// 2) gives bounds (2, 0.5, 1) and a scale of (0.4, 0.5, 0.2).
			t.localScale = Vector3.Scale(bounds, new Vector3(0.2f, 1, 0.2f));

			if (pointerIndicator) {
				t = pointerIndicator.transform;
				t.SetParent (content.transform, false);
			}

			_farmManager.RayCastCamera.RegisterTarget(content.GetComponent<Collider>(), OnHit, OnDrag);

			_farmManager.OnSelectedItemChanged.AddListener(OnIndexChanged);

			initialized = true;

			SetOutlineSize(0);
			Rotate (quadrant, true);
			SetPosition (x, y, true);

			gameObject.SetActive (true);

			// The handler is looked up after activation. With none found, the forwarding members
			// below return false, 0 or an empty string.
			farmHandler = Helper.FindComponent<IFarmHandler> (content);

			if (farmHandler != null) {
				farmHandler.Register (this);
			}
		}

		void IFarmHandler.Register (FarmItemInstance instance) {
			if (farmHandler != null) {
				farmHandler.Register (instance);
			}
		}

		void IFarmHandler.Initialize (bool firstRun = false) {
			if (farmHandler != null) {
				farmHandler.Initialize (firstRun);
			}
		}

		public void InitHandler () {
			if (farmHandler != null) {
				farmHandler.Initialize (true);
			}
		}

		/// <summary>
		/// Goes through the private OnClick, which also plays the select sound and raises
		/// OnClickHandled.
		/// </summary>
		bool IFarmHandler.OnClick()
		{
			if (farmHandler != null) {
				return OnClick();
			}

			return false;
		}

		void IFarmHandler.OnRemove()
		{
			if (farmHandler != null) {
				farmHandler.OnRemove ();
			}
		}

		/// <summary>
		/// Cell to local position is (newX - w/2 as an integer + w/2 as a float) times the block
		/// size. Width 3 at newX 5 gives 4 + 1.5 = 5.5 blocks, and width 2 gives 4 + 1 = 5, so odd
		/// sizes sit half a block further along. While dragging, the content stays under the
		/// pointer and only the pending cell and overlap state change.
		/// </summary>
		public void SetPosition(int x, int y, bool forced = false)
		{
			if (!initialized) {
				return;
			}

			if (newX == x && newY == y && !forced) {
				return;
			}

			newX = x;
			newY = y;

			var pos = contentTransform.localPosition;

			pos.x = ((newX - TransformedWidth / 2) + (TransformedWidth / 2f)) * _farmManager.BlockSize.x;
			pos.z = ((newY - TransformedDepth / 2) + (TransformedDepth / 2f)) * _farmManager.BlockSize.y;

			if (!dragging) {
				contentTransform.localPosition = pos;
			}

			UpdateOverlapState ();
		}

		public void RotateRelative(int quadrant, bool forced = false)
		{
			// Mathf.Repeat wraps the sum into 0..3. Rotation 3 plus 1 gives 0, and 0 plus -1 gives
			// 3.
			Rotate ((int)Mathf.Repeat (newRotation + quadrant, 4), forced);
		}

		/// <summary>
		/// Sets only the y angle to quadrant * 90, then forces SetPosition, because swapping width
		/// and depth changes the half-block offset.
		/// </summary>
		public void Rotate(int quadrant, bool forced = false)
		{
			if (!initialized) {
				return;
			}

			if (newRotation == quadrant && !forced) {
				return;
			}

			newRotation = quadrant;

			var euler = contentTransform.localEulerAngles;

			euler.y = newRotation * 90;

			contentTransform.localEulerAngles = euler;

			SetPosition (newX, newY, true);
		}

		bool HasOverlapped()
		{
			if (!initialized) {
				return false;
			}

			return _farmManager.HasOverlapped (template, new Coordinate2D (newX, newY), newRotation);
		}

		/// <summary>
		/// The outline color changes only when the overlap result flips, and the overlapped color
		/// is used only in drag mode. OnCanApplyChanged fires on every call.
		/// </summary>
		void UpdateOverlapState()
		{
			if (!initialized) {
				return;
			}

			var over = HasOverlapped ();

			if (overlapState != over) {
				SetOutlineColor (dragMode && over ? _farmManager.overlappedColor : _farmManager.hightlightedColor);
			}

			overlapState = over;

			_farmManager.OnCanApplyChanged.Invoke ();
		}

		/// <summary>
		/// Returns false and changes nothing when the item is uninitialized or the pending
		/// placement overlaps. On success it commits the pending values and reapplies them with
		/// force.
		/// </summary>
		public bool Apply()
		{
			if (!initialized || HasOverlapped ()) {
				return false;
			}

			x = newX;
			y = newY;
			quadrant = newRotation;

			Rotate (quadrant, true);
			SetPosition (x, y, true);

			overlapState = false;

			return true;
		}

		/// <summary>
		/// Resets the pending placement to the committed x, y and quadrant.
		/// </summary>
		public void Revert()
		{
			Rotate (quadrant, true);
			SetPosition (x, y, true);

			SetOutlineColor (_farmManager.hightlightedColor);
		}

		/// <summary>
		/// The indicators are moved back under this object before the content is destroyed, so they
		/// are not destroyed with it. Cells are handed back and the handler is notified only
		/// outside create mode. Setting farmManager to null through the property detaches the drag
		/// listeners. The GameObject is deactivated, not destroyed.
		/// </summary>
		public void Remove()
		{
			if (!initialized) {
				return;
			}

			highlightIndicator.transform.SetParent (transform, false);

			if (pointerIndicator) {
				pointerIndicator.transform.SetParent (transform, false);
			}

			_farmManager.OnRemove (id);
			if (!_farmManager.CreateMode) {
				_farmManager.PopCoordinates (template, new Coordinate2D (x, y), quadrant);

				if (farmHandler != null) {
					farmHandler.OnRemove ();
				}
			}

			_farmManager.OnSelectedItemChanged.RemoveListener(OnIndexChanged);

			Destroy (contentTransform.gameObject);

			contentTransform = null;
			initialized = false;

			farmManager = null;

			gameObject.SetActive (false);
		}

		/// <summary>
		/// Captures the manager and the selection before Remove clears them. It then asks the
		/// manager for a new item with the given template, keeping this id, position and quadrant.
		/// Finally it initializes the new item's handler, saves, and reselects the new item if this
		/// one was selected.
		/// </summary>
		public void Replace(int templateId)
		{
			if (!initialized) {
				return;
			}

			var manager = _farmManager;

			var sel = manager.SelectedItemId == id;

			Remove ();

			var item = manager.Create (templateId, id, x, y, quadrant, false);

			item.InitHandler ();

			manager.Save ();

			if (sel) {
				manager.SelectItem (item.id);
			}
		}

		/// <summary>
		/// Claims a touch only at StartTouch, and only when no touch is tracked and the scene is
		/// not being dragged. A selected item starts a drag unless another item is already
		/// dragging. It then builds a horizontal plane at the hit height: a downward normal with
		/// distance hit.y gives y = hit.y. An unselected item lets the touch pass while any item is
		/// dragging.
		/// </summary>
		TouchHandledState OnHit(RaycastHit hit, int touchId, TouchState touchState)
		{
			if (!_farmManager || !_farmManager.isActiveAndEnabled) {
				return TouchHandledState.NonBlocked;
			}

			if (!initialized) {
				return TouchHandledState.NonBlocked;
			}

			if (_farmManager.isDraggingScene) {
				return TouchHandledState.NonBlocked;
			}

			var pressed = touchState & TouchState.NormalStateMask;

			if (pressed != TouchState.StartTouch) {
				return TouchHandledState.NonBlocked;
			}

			if (touchingId != -2) {
				return TouchHandledState.NonBlocked;
			}

			if (_farmManager.SelectedItemId == id) {
				McAppController.instance.SEManager.PlaySE ("select");

				if (_farmManager.DraggingItemId < 0) {
				    _farmManager.StartDrag (id);
				}

				dragging = _farmManager.DraggingItemId == id;

				if (dragging) {
					floor = new Plane (Vector3.down, hit.point.y);
				}
			} else if (_farmManager.DraggingItemId >= 0) {
				return TouchHandledState.NonBlocked;
			}

			// Modified touches are reported as handled but not tracked, so OnDrag ignores them.
			if ((touchState & TouchState.Modified) == 0) {
				touchingId = touchId;
			}

			return TouchHandledState.Handled;
		}

		void OnDrag(Vector3 screenPosition, Ray ray, int touchId, TouchState touchState)
		{
			if (!_farmManager || !_farmManager.isActiveAndEnabled) {
				return;
			}

			if (!initialized) {
				return;
			}

			if (touchingId != touchId) {
				return;
			}

			var process = false;

			switch (touchState & TouchState.NormalStateMask) {
			case TouchState.StartTouch:
				// When dragging, the start point is where the ray meets the floor plane, and the
				// content's world position is kept as the offset. A modified touch or a missed
				// plane cancels the drag.
				startTouchingTime = CurrentTicks;
				if (dragging) {
					if ((touchState & TouchState.Modified) != 0 || !Helper.GetIntersectionPoint (ray, floor, out startDragPosition)) {
						dragging = false;
					} else {
						dragOffset = contentTransform.position;
					}
				} else {
					startDragPosition = screenPosition;
				}
				break;

			case TouchState.Touching:
				if (_farmManager.SelectedItemId < 0) {
					// While nothing is selected, holding within 10 units of the start for at least
					// holdTime selects this item.
					if ((screenPosition - startDragPosition).magnitude < 10 && (CurrentTicks - startTouchingTime >= holdTime)) {
						_farmManager.SelectItem (id);
						McAppController.instance.SEManager.PlaySE ("select");
					}
				}
				process = dragging;
				break;

			case TouchState.EndTouch:
				// A release within 10 units counts as a tap. With nothing selected it clicks the
				// item; otherwise, if no drag is running, it selects this item.
				if ((screenPosition - startDragPosition).magnitude < 10) {
					if (_farmManager.SelectedItemId < 0) {
						OnClick ();
					} else if (_farmManager.DraggingItemId < 0) {
						if (_farmManager.SelectedItemId != id) {
							_farmManager.SelectItem (id);
						}
					}
				}

				if (dragging) {
					dragging = false;
					process = true;
				}

				if (touchingId == touchId) {
					touchingId = -2;
				}
				break;
			}

			// New world position = floor hit - start hit + start content position, so the item
			// keeps its grab offset. The cell comes from inverting SetPosition: width 3 at local x
			// 5.5 blocks gives round(5.5 - 1.5 + 1) = 5. The forced snap happens only on release.
			if (process) {
				Vector3 point;
				if (Helper.GetIntersectionPoint (ray, floor, out point)) {
					point = point - startDragPosition + dragOffset;
					contentTransform.position = point;

					point = contentTransform.localPosition;

					SetPosition (
						Mathf.RoundToInt (point.x / _farmManager.BlockSize.x - TransformedWidth/2f + TransformedWidth/2),
						Mathf.RoundToInt (point.z / _farmManager.BlockSize.y - TransformedDepth/2f + TransformedDepth/2), 
						!dragging);
				}

				// On release with no overlap, the manager applies the change.
				if (!dragging && !overlapState) {
					_farmManager.Apply();
				}
			}
		}

		/// <summary>
		/// A selected item gets a 0.01 outline and visible indicators; a deselected one gets zero
		/// width and white. Selection clears overlapState after the color is chosen.
		/// </summary>
		void OnIndexChanged(int id)
		{
			selected = initialized && id == this.id;

			SetOutlineSize (selected ? 0.01f : 0);
			SetOutlineColor (selected ? overlapState && _farmManager.CreateMode ? _farmManager.overlappedColor : _farmManager.hightlightedColor : Color.white);
			if (selected) {
				overlapState = false;
			}
		}

		void SetOutlineColor(Color color)
		{
			// Unity's bool check is false for destroyed materials, so they are skipped.
			foreach (var mat in outlineMaterials) {
				if (mat) {
					mat.SetColor ("_OutlineColor", color);
				}
			}

			highlightIndicator.material.color = color;
		}

		void SetOutlineSize(float size)
		{
			// The size is clamped to 0..0.03. The indicators show only when the size is above
			// zero.
			size = Mathf.Clamp (size, 0, 0.03f);

			foreach (var mat in outlineMaterials) {
				if (mat) {
					mat.SetFloat ("_Outline", size);
				}
			}

			var en = size > 0;
			highlightIndicator.enabled = en;
			if (pointerIndicator) {
				pointerIndicator.SetActive (en);
			}
		}

		Coroutine setTransparencyCoroutine;
		/// <summary>
		/// A running coroutine just picks up the new target, so repeated calls never start a second
		/// coroutine.
		/// </summary>
		public void SetTransparency(float a)
		{
			targetAlpha = a;
			if (setTransparencyCoroutine == null) {
				setTransparencyCoroutine = StartCoroutine (SetTransparencyCoroutine ());
			}
		}

		/// <summary>
		/// Each frame closes 10 × unscaled delta of the remaining gap, about 0.167 at 60 fps,
		/// independent of Time.timeScale. It snaps once within 0.01.
		/// </summary>
		IEnumerator SetTransparencyCoroutine () {
			while (Mathf.Abs (currentAlpha - targetAlpha) > 0.01f) {
				var t = Time.unscaledDeltaTime;

				currentAlpha = Mathf.Lerp (currentAlpha, targetAlpha, t * 10);
				UpdateTransparency (currentAlpha);

				yield return null;
			}

			currentAlpha = targetAlpha;
			UpdateTransparency (targetAlpha);

			setTransparencyCoroutine = null;
		}

		/// <summary>
		/// With no recorded materials, any alpha below 1 hides all direct children of the content,
		/// and alpha 1 shows them. Otherwise each material's alpha is scaled by its recorded alpha.
		/// Blend settings switch to premultiplied transparent (mode 3, One/OneMinusSrcAlpha, no
		/// z-write, queue 3000) or back to the record, and are rewritten only when _Mode changes.
		/// </summary>
		void UpdateTransparency(float a)
		{
			const float TRANSPARENT_RENDERQUEUE = 3000;
			const float TRANSPARENT_MODE = 3;
			const BlendMode TRANSPARENT_SRCBLEND = BlendMode.One;
			const BlendMode TRANSPARENT_DSTBLEND = BlendMode.OneMinusSrcAlpha;

			var isTransparent = a < 1;

			if (standardMaterials.Count <= 0)
			{
				foreach (Transform child in contentTransform) {
					var c = child.gameObject;
					if (c.activeSelf == isTransparent) {
						child.gameObject.SetActive (!isTransparent);
					}
				}
			}

			foreach (var pair in standardMaterials) {
				var mat = pair.Key;
				if (mat) {
					var rec = pair.Value;

					var color = mat.color;

					color.a = a * rec.alpha;

					var mode = isTransparent ? TRANSPARENT_MODE : rec.mode;

					if (mat.GetFloat ("_Mode") != mode) {
						mat.SetFloat ("_Mode", mode);
						mat.SetInt ("_SrcBlend", isTransparent ? (int)TRANSPARENT_SRCBLEND : rec.srcBlend);
						mat.SetInt ("_DstBlend", isTransparent ? (int)TRANSPARENT_DSTBLEND : rec.destBlend);
						mat.SetInt ("_ZWrite", isTransparent ? 0 : rec.zWrite);
						mat.ToggleKeyword ("_ALPHATEST_ON", isTransparent ? false : rec.alphaTest);
						mat.ToggleKeyword ("_ALPHABLEND_ON", isTransparent ? false : rec.alphaBlend);
						mat.ToggleKeyword ("_ALPHAPREMULTIPLY_ON", isTransparent ? true : rec.alphaMultiply);
						mat.renderQueue = isTransparent ? (int)TRANSPARENT_RENDERQUEUE : rec.renderQueue;
					}

					mat.color = color;
				}
			}
		}

		Coroutine setScaleCoroutine;
		/// <summary>
		/// 1 shows and 0 hides. As with SetTransparency, only one scale coroutine runs at a time.
		/// </summary>
		public void TriggerShow(bool shown)
		{
			targetScale = shown ? 1 : 0;
			if (setScaleCoroutine == null) {
				setScaleCoroutine = StartCoroutine (SetScale());
			}
		}

		/// <summary>
		/// Maps a template cell to a grid cell. It rotates the cell by the committed quadrant
		/// around a pivot at minus half the footprint, then adds x, y and a correction for each
		/// quadrant. (width + 1) % 2 is 1 for width 2 and 0 for width 3.
		/// </summary>
		public Coordinate2D TransformCoord (Coordinate2D original) {
			var width = TransformedWidth;
			var depth = TransformedDepth;

			var isOddWidth = (width + 1) % 2;
			var isOddDepth = (depth + 1) % 2;

			var pivot = -(new Coordinate2D (width, depth)) / 2;
			var offset = new Coordinate2D (x, y);

			switch (quadrant) {
				case 1:
					offset += new Coordinate2D (isOddWidth - isOddDepth, isOddWidth);
					break;

				case 2:
					offset += new Coordinate2D (isOddWidth, isOddDepth);
					break;

				case 3:
					offset += new Coordinate2D (isOddDepth, isOddDepth - isOddWidth);
					break;

				default:
					break;
			}

			return original.GetRotated (quadrant, pivot) + offset;
		}

		/// <summary>
		/// The particle systems and lights gathered in Init are turned on before growing and off
		/// only after the scale reaches zero, so they stay active while shrinking.
		/// </summary>
		IEnumerator SetScale()
		{
			if (targetScale > 0) {
				foreach (var emitter in handledComponents) {
					emitter.gameObject.SetActive (true);
				}
			}

			while (Mathf.Abs (targetScale - currentScale) > 0.01f) {
				var t = Time.unscaledDeltaTime;

				currentScale = Mathf.Lerp (currentScale, targetScale, t * 10);
				contentTransform.localScale = Vector3.one * currentScale;

				yield return null;
			}

			currentScale = targetScale;
			contentTransform.localScale = Vector3.one * currentScale;

			if (Mathf.Approximately (targetScale, 0)) {
				foreach (var emitter in handledComponents) {
					emitter.gameObject.SetActive (false);
				}
			}

			setScaleCoroutine = null;
		}

		#region Save & Load
		/// <summary>
		/// Both calls go only to the content handler; with none, nothing is saved or loaded.
		/// </summary>
		public void OnSaveData(JsonData data) {
			if (farmHandler != null) {
				farmHandler.OnSaveData (data);
			}
		}

		public void OnLoadData(JsonData data) {
			if (farmHandler != null) {
				farmHandler.OnLoadData (data);
			}
		}
		#endregion Save & Load

		#region Interaction
		public bool GetInteractionEnabled(int id) {
			if (farmHandler == null) {
				return false;
			}

			return farmHandler.GetInteractionEnabled (id);
		}

		public string GetInteractionName(int id) {
			if (farmHandler == null) {
				return string.Empty;
			}

			return farmHandler.GetInteractionName (id);
		}

		public void Interact(int id) {
			if (farmHandler != null) {

				farmHandler.Interact (id);
			}
		}

		/// <summary>
		/// The template must be Movable, and a missing handler counts as consent.
		/// </summary>
		public bool Draggable {
			get {
				return template.Movable && (farmHandler == null || farmHandler.Draggable);
			}
		}

		/// <summary>
		/// Also needs the template to be non-Static and the handler's consent.
		/// </summary>
		public bool Removable {
			get {
				return Draggable && !template.Static && (farmHandler == null || farmHandler.Removable);
			}
		}

		/// <summary>
		/// The select sound plays whenever a handler exists. OnClickHandled fires only when the
		/// handler returns true.
		/// </summary>
		bool OnClick()
		{
			if (farmHandler != null) {
				McAppController.instance.SEManager.PlaySE ("select");

				var manager = _farmManager;
				if (farmHandler.OnClick ()) {
					manager.OnClickHandled.Invoke ();
					return true;
				}
			}

			return false;
		}
		#endregion Interaction

		/// <summary>
		/// Per-material settings that UpdateTransparency restores at full alpha and multiplies
		/// alpha against.
		/// </summary>
		class MaterialState
		{
			public float alpha;
			public float mode;
			public int srcBlend;
			public int destBlend;
			public int zWrite;
			public int renderQueue;
			public bool alphaTest;
			public bool alphaBlend;
			public bool alphaMultiply;
		}
	}
}
