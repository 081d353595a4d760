/*
 * Touch callbacks for a 3D or 2D raycast hit; the returned state says whether hits behind it are
 * blocked.
 */
using UnityEngine;

public delegate TouchHandledState HitCallbackHandler(RaycastHit hit, int touchId, TouchState state);

public delegate TouchHandledState HitCallbackHandler2D(RaycastHit2D hit, int touchId, TouchState state);
