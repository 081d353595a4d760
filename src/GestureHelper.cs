/*
 * Recognises multi-step swipe gestures from raw touch input and fires each gesture's callback. The
 * component registers with TouchInputReceiver for its whole lifetime, keeps one
 * TouchGestureDetector per touch id, and forwards every touch event to it together with the shared
 * gestures list. On touch start the detector creates one GesturePointDetector per gesture. Each
 * move lets every step detector test the point and drops those that fail or finish. On release it
 * fires the most recently finished release-type gesture that has not timed out, then resets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GestureHelper : MonoBehaviour, ITouchHandler
{
    [SerializeField]
    private List<Gesture> gestures = new List<Gesture>();
    /// <summary>
    /// One detector per touch id, so simultaneous fingers track their gestures independently;
    /// detectors are fetched through GetOrConstruct in the touch handler.
    /// </summary>
    private readonly Dictionary<int, TouchGestureDetector> touchProfiles = new Dictionary<int, TouchGestureDetector>();
    #region Nested classes
    public class TouchGestureDetector
    {
        /// <summary>
        /// Live step detectors keyed by gesture; Gesture equality compares the points array and the
        /// callback, so two gestures sharing both collapse into one entry.
        /// </summary>
        private readonly Dictionary<Gesture, GesturePointDetector> handledGestures;
        /// <summary>
        /// Gestures to drop after the current pass; they are collected here because removing from
        /// handledGestures inside its own foreach would throw.
        /// </summary>
        private readonly HashSet<Gesture> unusedGestures;
        /// <summary>
        /// Completed gestures that fire on release; a stack, so release tries the most recently
        /// completed one first.
        /// </summary>
        private readonly Stack<GesturePointDetector> pendingHandleGestures;
        public TouchGestureDetector()
        {
            handledGestures = new Dictionary<Gesture, GesturePointDetector>();
            unusedGestures = new HashSet<Gesture>();
            pendingHandleGestures = new Stack<GesturePointDetector>();
        }
        void Clear()
        {
            handledGestures.Clear();
            unusedGestures.Clear();
            pendingHandleGestures.Clear();
        }
        #region Public
        internal void HandleTouch(Vector3 screenPoint, TouchState state, ICollection<Gesture> gestures)
        {
            //Normalize point
            screenPoint *= (1f / Mathf.Max(Screen.width, Screen.height));
            // Points are in units of the longer screen side: on a 1920x1080 screen, (960, 540)
            // becomes (0.5, 0.28125), so gesture thresholds do not depend on resolution.
            switch (state)
            {
                case TouchState.StartTouch:
                    Debug.LogFormat("Start gesture detection at {0}", screenPoint);
                    // Discards any state left from an earlier touch on this id, including pending
                    // release gestures.
                    Clear();
                    foreach (var gesture in gestures)
                    {
                        // Every detector starts from the touch-down point with a fresh timer;
                        // gestures added or removed later only take effect at the next touch
                        // start.
                        handledGestures[gesture] = new GesturePointDetector(gesture, screenPoint);
                    }
                    break;
                case TouchState.Touching:
                    //Detect gestures

                    bool foundGesturePoint = false;
                    // A Touching event with no prior StartTouch finds this dictionary empty and
                    // does nothing.
                    foreach (var pair in handledGestures)
                    {
                        switch (pair.Value.CheckPoint(screenPoint))
                        {
                            case -1:
                                unusedGestures.Add(pair.Key);
                                break;
                            case 1:
                                // A finished release gesture stops being checked but waits on the
                                // stack until the finger lifts.
                                if (pair.Key.HandleOnRelease)
                                {
                                    pendingHandleGestures.Push(pair.Value);
                                    unusedGestures.Add(pair.Key);
                                }
                                else
                                {
                                    // The first immediate gesture to finish wins, and the loop
                                    // stops so no other gesture fires on the same point.
                                    pair.Key.InvokeCallback();
                                    foundGesturePoint = true;
                                }
                                break;
                        }


                        if (foundGesturePoint)
                        {
                            break;
                        }
                    }

                    //Clear if found
                    if (foundGesturePoint)
                    {
                        // Resets all detectors, so further movement of this touch matches nothing
                        // until the next touch start; queued release gestures are dropped too.
                        Clear();
                    }
                    else if (unusedGestures.Count > 0)
                    {

                        //Remove hadled gesture
                        foreach (var gesture in unusedGestures)
                        {
                            handledGestures.Remove(gesture);
                        }

                        unusedGestures.Clear();
                    }


                    break;
                default:
                    #region Release or cancel
                    GesturePointDetector foundPoint = null;
                    // Pops until a completed gesture is found that is still within its wait time;
                    // timed-out ones are discarded, and at most one callback fires.
                    while (pendingHandleGestures.Count > 0)
                    {
                        foundPoint = pendingHandleGestures.Pop();
                        if (!foundPoint.IsOverTime)
                        {
                            foundPoint.gesture.InvokeCallback();
                            break;
                        }
                    }

                    // foundPoint stays null only when nothing was queued, so the message appears
                    // only when detectors were still mid-gesture at release.
                    if (foundPoint == null && handledGestures.Count > 0)
                    {
                        Debug.Log("Gesture detection cancelled");
                    }

                    Clear();
                    #endregion

                    break;
            }
        }
        #endregion
        #region GesturePointDetector
        /// <summary>
        /// Tracks one gesture's progress for one touch. index is the next step and referencePoint
        /// is where that step starts. The step's target, centerPoint, lies theshold away from
        /// referencePoint in the step's direction.
        /// </summary>
        public class GesturePointDetector : IEnumerable<GesturePoint>
        {
            internal int index;
            internal Vector3 referencePoint;
            internal DateTime startTime;
            internal readonly Gesture gesture;

            private Vector3 centerPoint;
            private Vector3 middlePoint;


            #region Construct functions
            internal GesturePointDetector(Gesture gesture, Vector3 referencePoint)
            {
                this.gesture = gesture;
                this.referencePoint = referencePoint;
                // The timer covers the whole gesture, not each step; IsOverTime measures elapsed
                // time from here against the gesture's wait time.
                this.startTime = DateTime.Now;
                this.index = 0;

                GesturePoint detectPoint;
                // A gesture with no points leaves centerPoint at zero, which makes CheckPoint
                // reject it at once.
                if (gesture.GetGesturePoint(index, out detectPoint))
                {
                    CalcCenterPoint(detectPoint);
                }
            }
            #endregion

            #region Properties
            public bool IsOverTime
            {
                get
                {
                    return gesture.IsOvertime(DateTime.Now - startTime);
                }
            }

            public int Index
            {
                get
                {
                    return index;
                }
            }

            public Vector3 ReferencePoint
            {
                get
                {
                    return referencePoint;
                }
            }

            public Vector3 MiddlePoint
            {
                get
                {
                    return middlePoint;
                }
            }

            public Vector3 CenterPoint
            {
                get
                {
                    return centerPoint;
                }
            }

            public Gesture Gesture
            {
                get
                {
                    return gesture;
                }
            }
            #endregion

            /// <summary>
            /// Example: referencePoint (0.2, 0.3), direction Right and theshold 0.5 give
            /// centerPoint (0.7, 0.3) and middlePoint (0.45, 0.3). Diagonals use unit vectors, so
            /// TopRight moves about 0.354 on each axis. A direction outside the eight cases leaves
            /// the offset at zero, so the target equals referencePoint.
            /// </summary>
            void CalcCenterPoint(GesturePoint point)
            {
                centerPoint = Vector3.zero;
                switch (point.direction)
                {
                    case GestureDirection.Top:
                        centerPoint = Vector3.up;
                        break;
                    case GestureDirection.TopRight:
                        centerPoint = (Vector3.up + Vector3.right).normalized;
                        break;
                    case GestureDirection.Right:
                        centerPoint = Vector3.right;
                        break;
                    case GestureDirection.BottomRight:
                        centerPoint = (Vector3.down + Vector3.right).normalized;
                        break;
                    case GestureDirection.Bottom:
                        centerPoint = Vector3.down;
                        break;
                    case GestureDirection.BottomLeft:
                        centerPoint = (Vector3.down + Vector3.left).normalized;
                        break;
                    case GestureDirection.Left:
                        centerPoint = Vector3.left;
                        break;
                    case GestureDirection.TopLeft:
                        centerPoint = (Vector3.up + Vector3.left).normalized;
                        break;
                }

                centerPoint = (centerPoint * point.theshold) + referencePoint;
                middlePoint = (centerPoint + referencePoint) / 2f;
            }

            /// <summary>
            /// Returns -1 when the gesture fails, 1 when it is complete, and 0 while it is still in
            /// progress.
            /// </summary>
            public int CheckPoint(Vector3 screenPoint)
            {
                // A target at the origin counts as no target, so a step whose target lands exactly
                // at (0, 0, 0) is rejected as well.
                if (Mathf.Approximately(centerPoint.magnitude, 0f))
                {
                    return -1;
                }

                if (IsOverTime)
                {
                    return -1;
                }

                GesturePoint detectPoint;
                if (!gesture.GetGesturePoint(index, out detectPoint))
                {
                    return 1;
                }

                // With the default point (theshold 0.5, range 0.25, maxTheshold 0.6), the touch
                // must come within 0.25 of the target to advance, and the gesture fails once the
                // touch strays more than 0.6 from the step's midpoint.
                if (Vector3.Distance(centerPoint, screenPoint) < detectPoint.range)
                {
                    index++;

                    if (gesture.IsEnded(index))
                    {
                        return 1;
                    }

                    // The next step starts either from the ideal target or from where the finger
                    // actually reached it, so with UseCenterPoint off, small errors carry into
                    // later steps.
                    referencePoint = gesture.UseCenterPoint ? centerPoint : screenPoint;
                    if (gesture.GetGesturePoint(index, out detectPoint))
                    {
                        CalcCenterPoint(detectPoint);
                    }
                }
                else if (Vector3.Distance(middlePoint, screenPoint) > detectPoint.maxTheshold)
                {
                    return -1;
                }

                return 0;
            }

            public IEnumerator<GesturePoint> GetEnumerator()
            {
                // Yields only the steps already passed, indices 0 to index minus 1.
                for (int i = 0; i < index; i++)
                {
                    GesturePoint point;
                    if (!gesture.GetGesturePoint(i, out point))
                    {
                        yield break;
                    }

                    yield return point;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
        #endregion
    }
    #endregion

    private void Awake()
    {
        // Registration lasts from Awake to OnDestroy, so a disabled component still receives
        // events and relies on the isActiveAndEnabled check in HandleTouch to ignore them.
        TouchInputReceiver.Register(this);
    }

    private void OnDestroy()
    {
        TouchInputReceiver.Unregister(this);
    }

    private void OnEnable()
    {
    }

    #region ITouchHandler implement

    /// <summary>
    /// Ignores input while the component is disabled or inactive; otherwise hands the point to this
    /// touch id's detector along with the current gesture list.
    /// </summary>
    void ITouchHandler.HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        touchProfiles.GetOrConstruct(touchId, true).HandleTouch(screenPoint, state, gestures);
    }
    #endregion


    public void AddGesture(Gesture gesture)
    {
        gestures.Add(gesture);
    }

    public void RemoveGesture(Gesture gesture)
    {
        gestures.Remove(gesture);
    }
}
