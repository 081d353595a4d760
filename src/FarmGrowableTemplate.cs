/*
 * Adds prefabs per growth stage, with the index clamped into range, so a stage past the end uses
 * the last prefab.
 */
using UnityEngine;

public class FarmGrowableTemplate : FarmItemTemplate
{
    [SerializeField]
    GameObject[] statePrefabs;

    public GameObject GetStatePrefab(int state)
    {
        return statePrefabs[Mathf.Clamp(state, 0, statePrefabs.Length - 1)];
    }
}
