/*
 * Asset of bot tuning values: a maximum chasing velocity and a minimum fire delay, both exposed
 * read-only.
 */
using UnityEngine;

public class TennisBotParameters : ScriptableObject {

    [SerializeField] private float maxChasingVelocity;
    [SerializeField] private float minFireDelay = 0f;

    public float MaxChasingVelocity { get { return maxChasingVelocity; } }
    public float MinFireDelay { get { return minFireDelay; } }
}
