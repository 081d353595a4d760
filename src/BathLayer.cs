/*
 * Runs a bathing view where the camera moves between two anchors and touch input bathes the pet
 * only while the camera targets the bath anchor. Touch down starts the shower sound, particles and
 * bathing display. Dragging shows a sponge at the pointer, raycasts to add bubbles, and fires the
 * "bath enough" display once per stroke. Release hides the sponge and stops the effects.
 * RegisterIdleHandler is re-run whenever the pet, the camera target or the layer reset changes. It
 * keeps the idle handler registered only while bathing can still happen.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BathLayer : DonkuSubLayer
{
    #region use for baby only

    Image imgSponge;
    private bool isDraging = false;
    /// <summary>
    /// Set once a drag stroke reaches "bath enough" and cleared on every touch down, so each new
    /// stroke can trigger the completion display again.
    /// </summary>
    bool isAlreadyBathEnough = false;

    float startTime = 0;
    UICustomButtonBase btnBack;
    UICustomButtonBase btnCamera;

    [SerializeField]
    Canvas canvas;

    /// <summary>
    /// Assigning the pet re-evaluates idle registration, since the bathing condition depends on the
    /// pet's sleep state.
    /// </summary>
    public RuntimeDonku donku
    {
        get
        {
            return _donku;
        }
        set
        {
            _donku = value;            
            RegisterIdleHandler();
        }
    }

    private RuntimeDonku _donku;
    private Vector2 startPos = Vector2.zero;

    [SerializeField]
    private Camera cam;

    [SerializeField]
    private Transform locSleep;
    [SerializeField]
    private Transform locBath;

    /// <summary>
    /// Compared by reference with locSleep and locBath to decide whether input bathes the pet.
    /// </summary>
    Transform CameraTarget;


    [SerializeField]
    private ParticleSystem effShower;

    bool isBathing = true;

    void Awake()
    {
        base.Awake();
        // Runs before donku is assigned, so the idle check inside sees a null pet and unregisters.
        this.SwitchCamera(locBath);
        CanvasContainer = canvas;
        
        
        this.btnBack = this.GetComp<UICustomButtonBase>("BtnBack");
        this.btnBack.SetOnClickCallback(() => back());

        this.btnCamera = this.GetComp<UICustomButtonBase>("BtnCamera");
        this.btnCamera.SetOnClickCallback(
            () => {
                this.SwitchCamera( CameraTarget == locSleep ? locBath : locSleep);
                // The button icon is mirrored on x while the view is at the bath anchor and shown
                // normally at the sleep anchor.
                this.btnCamera.innerImage.transform.localScale = CameraTarget == locSleep ? Vector3.one : new Vector3(-1,1,1);
            }
        );
        
        this.imgSponge = this.GetComp<Image>("Sponge");
        this.imgSponge.gameObject.SetActive(false);

        this.btnBack.enable = true;
    }

    void SwitchCamera(Transform t)
    {
        Debug.Log(t.position);
        // CameraTarget changes immediately, so input checks switch views before the 1 second move
        // and rotate tweens finish.
        this.CameraTarget = t;
        this.cam.transform.DOMove(CameraTarget.position, 1f);
        this.cam.transform.DOLocalRotateQuaternion(CameraTarget.rotation,1f);
        RegisterIdleHandler();
    }

    void RegisterIdleHandler()
    {
        // For example, an awake pet with the camera at the bath anchor and no finished stroke
        // registers; a sleeping pet, the sleep view or a finished bath unregisters.
        this.isBathing = donku != null && !donku.PetData.IsSleeped && CameraTarget == locBath && !isAlreadyBathEnough;
        if( this.isBathing )            
            GameIdleMgr.instance.RegisterIdleHandler(this);
        else
            GameIdleMgr.instance.UnregisterIdleHandler();
    }

    public override void reset()
    {
        // The back button stays disabled until enableButton is called.
        this.btnBack.enable = false;
        RegisterIdleHandler();
    }

    private void Start()
    {
        base.Start();
        RegisterIdleHandler();
    }

    public void enableButton(object sender)
    {
        this.btnBack.enable = true;
    }

    public override void back()
    {
        GameIdleMgr.instance.UnregisterIdleHandler();
        SceneManager.Instance.backScene();
    }


    private void Update()
    {
    }

   
    public override void DidReceivedInput(InputManager.InputControl control, Vector2 screenPos, Dictionary<string, object> data = null)
    {
        // Any input restarts the idle timer, even when the camera is at the sleep view.
        GameIdleMgr.instance.ResetTime(this);
        Vector2 localPoint;
        // Converts the screen point into this layer's rect space through the canvas camera, so the
        // sponge image can follow the finger.
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, screenPos, this.CanvasContainer.worldCamera, out localPoint);

        switch (control)
        {
            case InputManager.InputControl.kInputTouchDown:
                this.isAlreadyBathEnough = false;
                if (this.donku != null && CameraTarget == locBath )
                {
                    McAppController.instance.SEManager.LoopSE("shower");
                    this.effShower.Play();
                    this._donku.DisplayNew.DisplayBathing();
                }

                break;
                
            case InputManager.InputControl.kInputDraging:
            {
                if (this.donku != null && CameraTarget == locBath )
                {
                    
                    this.imgSponge.gameObject.SetActive(true);
                    this.imgSponge.rectTransform.anchoredPosition = localPoint;
                    Ray ray;
                    ray = UnityEngine.Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
                    
                    RaycastHit hit;
                    // The raycast only hits layer 12 at any distance, and each hit adds 0.3 of
                    // bubble to the collider's object.
                    if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 12))
                    {
                        _donku.DisplayNew.addBubble(hit.collider.gameObject, 0.3f);
                    }

                    // The flag makes displayBathEnough and the idle unregistration run only once
                    // per stroke.
                    if (_donku.DisplayNew.isBathEnough() && !isAlreadyBathEnough)
                    {
                        this.isAlreadyBathEnough = true;
                        _donku.DisplayNew.displayBathEnough();
                        GameIdleMgr.instance.UnregisterIdleHandler();
                    }
                }
            }
                break;

            case InputManager.InputControl.kInputReleaseTouch:
                {
                    // Release does not check the camera target, so effects started at the bath
                    // view still stop if the view changed mid-stroke.
                    if (this.donku != null)
                    {
                        this.imgSponge.rectTransform.anchoredPosition = localPoint;
                        this.imgSponge.gameObject.SetActive(false);
                        this._donku.DisplayNew.resetBath();
                        this.effShower.Stop();
                        McAppController.instance.SEManager.StopSE("shower");
                    }

                }
                break;
        }
    }
    #endregion


}
