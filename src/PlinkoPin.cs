using UnityEngine;
using DG.Tweening;
/// <summary>
/// The hooks are empty. The collision sound is played by PlinkoEgg.
/// </summary>
public class PlinkoPin : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    void OnCollisionEnter(Collision collision)
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
}
