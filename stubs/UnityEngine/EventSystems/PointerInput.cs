// Stand-in for the Unity engine: the event system's touch input module. Each frame (before Update) it
// raycasts every finger against the UI graphics and sends enter/exit, down, up, click and drag events.
// A finger may carry a forced target (set by the typed command `tap`): the topmost hit in that object, or
// the object itself when nothing of it is hit.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    internal static class PointerInput
    {
        const float DragThreshold = 10f;
        static readonly Dictionary<int, PointerEventData> s_Pointers = new Dictionary<int, PointerEventData>();
        internal static readonly Dictionary<int, GameObject> s_Forced = new Dictionary<int, GameObject>();

        internal static bool IsOverUi(int pointerId)
        {
            PointerEventData d;
            if (!s_Pointers.TryGetValue(pointerId, out d)) return false;
            var go = d.pointerCurrentRaycast.gameObject;
            return go != null && go.transform is RectTransform && go.GetComponentInParent<Canvas>() != null;
        }

        /// <summary>
        /// This runs each frame from Input's hook whether or not any EventSystem is enabled. In
        /// Unity, only the current EventSystem's input module processes touches. A Began touch or
        /// an unknown finger gets fresh data here.
        /// </summary>
        internal static void Process()
        {
            var touches = Input.touches;
            foreach (var id in s_Pointers.Keys.ToList())
                if (!touches.Any(t => t.fingerId == id)) s_Pointers.Remove(id);
            foreach (var t in touches)
            {
                PointerEventData d;
                if (t.phase == TouchPhase.Began || !s_Pointers.TryGetValue(t.fingerId, out d))
                    s_Pointers[t.fingerId] = d = new PointerEventData { pointerId = t.fingerId, position = t.position, pressPosition = t.position };
                d.delta = t.position - d.position;
                d.position = t.position;
                d.pointerCurrentRaycast = Raycast(d);
                if (t.phase == TouchPhase.Began) Hover(d, d.pointerCurrentRaycast.gameObject);
                if (t.phase == TouchPhase.Began) Press(d);
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) Release(d);
                else { Hover(d, d.pointerCurrentRaycast.gameObject); Drag(d); }
            }
        }

        static RaycastResult Raycast(PointerEventData d)
        {
            var hits = RaycastAll(d.position);
            GameObject forced;
            if (!s_Forced.TryGetValue(d.pointerId, out forced) || forced == null) return hits.FirstOrDefault();
            foreach (var h in hits)
                if (h.gameObject.transform.IsChildOf(forced.transform)) return h;
            return new RaycastResult { gameObject = forced };
        }

        // The UI graphics under a screen point, topmost first.
        internal static List<RaycastResult> RaycastAll(Vector2 screenPoint)
        {
            var found = new List<KeyValuePair<RaycastResult, double[]>>();
            var depth = new Dictionary<Canvas, Dictionary<Transform, int>>();
            Graphic.s_All.RemoveAll(g => g.m_Destroyed);
            foreach (var g in Graphic.s_All.ToArray())
            {
                if (g.m_Destroyed || g.m_GameObject == null || !g.isActiveAndEnabled || !g.raycastTarget) continue;
                var canvas = g.canvas;
                if (canvas == null) continue;
                var root = canvas.rootCanvas;
                // Unity hits a canvas only through a GraphicRaycaster on it. Here, screen-space
                // roots need none, and only world-space roots are skipped without one.
                if (root.renderMode == RenderMode.WorldSpace && root.GetComponent<GraphicRaycaster>() == null) continue;
                if (!CanvasGroup.Allows(g.transform, c => c.blocksRaycasts)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint, root.EventCamera)) continue;
                Dictionary<Transform, int> order;
                if (!depth.TryGetValue(root, out order))
                {
                    order = new Dictionary<Transform, int>();
                    foreach (var t in root.GetComponentsInChildren<Transform>()) order[t] = order.Count;
                    depth[root] = order;
                }
                var sorting = g.GetComponentsInParent<Canvas>().FirstOrDefault(c => c.overrideSorting || c == root) ?? root;
                // The key is compared element by element, larger first, in the sort below:
                // camera-less roots, any layer not named "Default", higher sortingOrder, higher
                // root id, later hierarchy index. Unity ranks sorting layers by their configured
                // order, not by name. Example: [1,0,0,…] beats [0,1,5,…] on the first element.
                var key = new double[] { root.EventCamera == null ? 1 : 0, sorting.sortingLayerName == "Default" ? 0 : 1, sorting.sortingOrder, root.GetInstanceID(), order[g.transform] };
                found.Add(new KeyValuePair<RaycastResult, double[]>(new RaycastResult { gameObject = g.gameObject }, key));
            }
            found.Sort((a, b) =>
            {
                for (int i = 0; i < a.Value.Length; i++)
                    if (a.Value[i] != b.Value[i]) return b.Value[i].CompareTo(a.Value[i]);
                return 0;
            });
            return found.Select(p => p.Key).ToList();
        }

        // Exit for the objects the finger left, enter for those it came over (up to the common parent).
        static void Hover(PointerEventData d, GameObject go)
        {
            if (d.pointerEnter == go) return;
            var now = go == null ? new List<Transform>() : go.GetComponentsInParent<Transform>(true).ToList();
            for (var t = d.pointerEnter == null ? null : d.pointerEnter.transform; t != null && !now.Contains(t); t = t.parent)
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
            var before = d.pointerEnter;
            d.pointerEnter = go;
            foreach (var t in now)
            {
                if (before != null && before.transform.IsChildOf(t)) break;
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
            }
        }

        static void Press(PointerEventData d)
        {
            var go = d.pointerCurrentRaycast.gameObject;
            d.eligibleForClick = true;
            d.dragging = false;
            d.pressPosition = d.position;
            d.pointerPressRaycast = d.pointerCurrentRaycast;
            // Unity raises clickCount for a repeat press on the same object within 0.3 seconds.
            // Here every press restarts it at 1.
            d.clickCount = 1;
            d.clickTime = Time.unscaledTime;
            d.pointerPress = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            d.rawPointerPress = go;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.initializePotentialDrag);
        }

        static void Drag(PointerEventData d)
        {
            if (d.pointerDrag == null || d.delta == Vector2.zero) return;
            if (!d.dragging && (d.pressPosition - d.position).sqrMagnitude >= DragThreshold * DragThreshold)
            {
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                d.dragging = true;
            }
            if (!d.dragging) return;
            if (d.pointerPress != d.pointerDrag)
            {
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                d.eligibleForClick = false;
                d.pointerPress = null;
                d.rawPointerPress = null;
            }
            ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }

        static void Release(PointerEventData d)
        {
            var go = d.pointerCurrentRaycast.gameObject;
            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
            else if (d.pointerDrag != null && d.dragging)
                ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.dropHandler);
            d.eligibleForClick = false;
            d.pointerPress = null;
            d.rawPointerPress = null;
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.dragging = false;
            d.pointerDrag = null;
            Hover(d, null);
            s_Forced.Remove(d.pointerId);
        }
    }
}
