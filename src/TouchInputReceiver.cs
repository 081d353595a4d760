/*
 * Turns Unity's touch or mouse input into TouchState events for registered ITouchHandler objects.
 * A single hidden MonoBehaviour, created on demand on a GameObject that survives scene loads,
 * raises OnPreHandleTouch each Update. It then sends every active touch to each handler, or the
 * left mouse button under id -1 when touch is unsupported. Register enables that component, and
 * Unregister disables it once no handlers remain, which stops its Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TouchInputReceiver
{
    private class InternalTouchInputReceiver : MonoBehaviour
    {
        [NonSerialized]
        internal bool handleTouches;
        [NonSerialized]
        internal bool destroying;

        [NonSerialized]
        internal readonly HashSet<ITouchHandler> touchHandlers =
                new HashSet<ITouchHandler>();
        [NonSerialized]
        internal readonly Dictionary<int, bool> previousMouseStates =
                new Dictionary<int,bool>();

        private void Awake()
        {
            // Touch input is used only where the platform supports it; otherwise the mouse path
            // runs.
            handleTouches = Input.touchSupported;
            // A second receiver hands its handlers to the existing instance and removes itself:
            // the whole GameObject, unless it shares that object with the instance.
            if (instance == null)
                instance = this;
            else if (instance != this)
            {
                instance.touchHandlers.UnionWith(touchHandlers);
                touchHandlers.Clear();
                destroying = true;
                if (gameObject != instance.gameObject)
                    UnityEngine.Object.Destroy(gameObject);
                else
                    UnityEngine.Object.Destroy(this);
            }
        }

        private void OnApplicationQuit()
        {
            touchHandlers.Clear();
            UnityEngine.Object.Destroy(gameObject);
            destroying = true;
        }

        private void OnDestroy()
        {
            destroying = true;
            instance = null;
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset; it returns all
        /// state to its defaults.
        /// </summary>
        private void Reset()
        {
            touchHandlers.Clear();
            handleTouches = false;
            previousMouseStates.Clear();
            destroying = false;
        }

        #region Update
        private void Update()
        {
            if (destroying)
                return;

            if (touchHandlers.Count <= 0)
                return;

            // A throwing OnPreHandleTouch subscriber is logged and does not stop touch delivery
            // for the frame.
            try
            {
                if (OnPreHandleTouch != null)
                    OnPreHandleTouch();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            if (handleTouches)
            {
                for (int i = 0, n = Input.touchCount; i < n; ++i)
                    ProcessTouch(i);
            }
            else
            {
                var mousePosition = (Vector2)Input.mousePosition;
                ProcessMouse(mousePosition, 0, -1);
            }
        }

        private void ProcessTouch(int index)
        {
            Touch t = Input.GetTouch(index);

            TouchState state = TouchState.NotTouching;

            // Any phase not listed stays NotTouching. Stationary is sent as Touching plus the
            // Stationary flag.
            switch (t.phase)
            {
            case TouchPhase.Began:
                state = TouchState.StartTouch;
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                state = TouchState.Touching;

                if (t.phase == TouchPhase.Stationary)
                    state |= TouchState.Stationary;

                break;
            case TouchPhase.Canceled:
            case TouchPhase.Ended:
                state = TouchState.EndTouch;
                break;
            }

            HandleTouch(t.position, t.fingerId, state);
        }

        /// <summary>
        /// Sends an event while the button is held and on the frame it changes, adding
        /// StartOrEndMask on a change; a released, idle button sends nothing. Example: a press
        /// gives Touching with the mask, holding gives Touching, and the release gives NotTouching
        /// with the mask.
        /// </summary>
        private void ProcessMouse(Vector3 position, int button, int resultId)
        {
            bool state = Input.GetMouseButton(button);
            bool oldState;

            // A button never seen before counts as previously released.
            previousMouseStates.TryGetValue(button, out oldState);

            TouchState mouseState = state
                    ? TouchState.Touching : TouchState.NotTouching;

            if (oldState != state)
                mouseState |= TouchState.StartOrEndMask;

            if (mouseState != TouchState.NotTouching)
                HandleTouch(position, resultId, mouseState);

            previousMouseStates[button] = state;
        }

        private void HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
        {
            // Iterates a copy so handlers may register or unregister during the call. Each
            // handler's exceptions are logged without skipping the other handlers.
            foreach (ITouchHandler handler in new List<ITouchHandler>(touchHandlers))
            {
                if (handler != null)
                {
                    try
                    {
                        handler.HandleTouch(screenPoint, touchId, state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
        #endregion
    }
    
    public static event Action OnPreHandleTouch;

    private static InternalTouchInputReceiver instance;

    /// <summary>
    /// Returns null while the instance is being torn down, so registrations in that window are
    /// dropped. The receiver is created only when autoSpawn is true.
    /// </summary>
    private static InternalTouchInputReceiver GetInstance(bool autoSpawn)
    {
        if (instance == null)
        {
            if (!autoSpawn)
                return null;

            var obj = new GameObject();

            UnityEngine.Object.DontDestroyOnLoad(obj);

            instance = obj.AddComponent<InternalTouchInputReceiver>();
        }
        else if (instance.destroying)
            return null;

        return instance;
    }

    public static void Register(ITouchHandler handler)
    {
        var receiver = GetInstance(true);

        if (receiver == null)
            return;

        receiver.touchHandlers.Add(handler);

        if (!receiver.enabled)
            receiver.enabled = true;
    }

    public static void Unregister(ITouchHandler handler)
    {
        // Never spawns a receiver just to remove a handler.
        var receiver = GetInstance(false);

        if (receiver == null)
            return;

        receiver.touchHandlers.Remove(handler);

        if (receiver.enabled && receiver.touchHandlers.Count <= 0)
            receiver.enabled = false;
    }
}
