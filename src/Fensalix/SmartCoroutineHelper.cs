using System.Collections;
using UnityEngine;

// Starts a coroutine on its owner, or, while the owner's object is inactive (where Unity
// refuses), on a helper object kept across scenes.
public static class SmartCoroutineHelper
{
    static MonoBehaviour runner;

    public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (owner.gameObject.activeInHierarchy)
            return owner.StartCoroutine(routine);
        if (!runner)
        {
            var helper = new GameObject("SmartCoroutineHelper");
            Object.DontDestroyOnLoad(helper);
            runner = helper.AddComponent<Runner>();
        }
        return runner.StartCoroutine(routine);
    }

    class Runner : MonoBehaviour
    {
    }
}
