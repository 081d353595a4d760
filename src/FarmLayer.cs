using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Farming sub-screen. Its show and dismiss come from DonkuSubLayer.
/// </summary>
public class FarmLayer : DonkuSubLayer
{

    private Button btnBack;
    private Button btnRotate;
    private Button btnDel;
    private Button btnUse;
    private Button btnDone;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
