/*
 * Awake looks up UI elements by child path, and Start hides the pause, summary and pause-button
 * panels and attaches the callbacks. OnClickBtn routes clicks to the shared ShootMgr. Start
 * optionally configures and creates a supporter, then begins the game and plays the door
 * animations. Other code pushes the timer, HP and end summary through the public setters.
 */
namespace TALNEZO { 
  using UnityEngine; 
  using System;
  using System.Collections.Generic;
  using UnityEngine.UI;
  using DG.Tweening;

  public class ShootUiMain : FENSALIXScene {
    /// <summary>
    /// Fallback supporter stats, used when an input field is empty or not a number.
    /// </summary>
    const float defaultAtk = 10;
    const float defaultMove = 8;
    const float defaultRange = 1;
    const float defaultSpeed = 1;

    /// <summary>
    /// Shown only while gyro control is off.
    /// </summary>
    [SerializeField]
    Transform joystick;

    Text 
      _txtHp,
      _txtTime,
      _txtSummary;
    Button 
      _btnPause,
      _btnStart,
      _btnExit;
    Image 
      _summaryBg, 
      _SupporterBg, 
      _pauseBg;
    Toggle 
      _hasSupport, 
      _useGyrometer;
    InputField 
      _atkInputField, 
      _moveInputField, 
      _rangeInputField, 
      _atkSpdInputField;
    /// <summary>
    /// Each must contain a clip with the name played at game start.
    /// </summary>
    [SerializeField]
    Animation doorL, doorR;

    public override void onSceneLoaded(Dictionary<string, object> data) { }

    public override void Awake ()
    {
      base.Awake ();
     
      _txtHp = transform.GetComp<Text> ("txtPlayerHp");
      _txtTime = transform.GetComp<Text> ("txtTime");
      _txtSummary = transform.GetComp<Text> ("Image/txtSummary");
      _summaryBg = transform.GetComp<Image> ("Image");
      _btnPause = transform.GetComp<Button> ("btnPause");
      _btnStart = transform.GetComp<Button> ("btnStart");
      _btnExit = transform.GetComp<Button> ("Image/btnExit");
      _hasSupport = transform.GetComp<Toggle> ("SupporterOption/hasSupport");
      _rangeInputField = transform.GetComp<InputField> ("SupporterOption/Range/InputField");
      _atkInputField = transform.GetComp<InputField> ("SupporterOption/Attack/atkInputField");
      _SupporterBg = transform.GetComp<Image> ("SupporterOption");
      _moveInputField = transform.GetComp<InputField> ("SupporterOption/Move/InputField");
      _atkSpdInputField = transform.GetComp<InputField> ("SupporterOption/AttackSpeed/InputField");
      _useGyrometer = transform.GetComp<Toggle> ("PausePanel/ToggleGyro");
      _pauseBg = transform.GetComp<Image> ("PausePanel");

    }

    public override void Start()
    {
      base.Start ();
      // This is set before the listener is attached, so it runs no callback.
      _useGyrometer.isOn = ShootMgr.instance.Gyrometer;

      _pauseBg.gameObject.SetActive (false);
      _summaryBg.gameObject.SetActive (false);
      _btnPause.gameObject.SetActive (false);
      joystick.gameObject.SetActive (!ShootMgr.instance.Gyrometer);

      _btnPause.onClick.AddListener (()=>{ OnClickBtn(_btnPause); });
      _btnStart.onClick.AddListener (()=>{ OnClickBtn(_btnStart); });
      _btnExit.onClick.AddListener (()=>{ OnClickBtn(_btnExit); });
      _useGyrometer.onValueChanged.AddListener ((bool b) => {
        ShootMgr.instance.Gyrometer = b;
        joystick.gameObject.SetActive(!b);
      });
    }

    void OnClickBtn(Button btn) {

      // The pause panel follows the paused state that ShootMgr reports after the toggle.
      if (btn == _btnPause) {
        ShootMgr.instance.PauseResumeGame ();
        _pauseBg.gameObject.SetActive (ShootMgr.instance.GamePause);
        return;
      }

      if (btn == _btnStart) {
        // Stats are handed to ShootMgr before the supporter is created.
        if (_hasSupport.isOn) {
          DoSetupSupporter ();
          ShootMgr.instance.CreateSupporter ();
        }
        ShootMgr.instance.StartGame ();

        // Start is one-shot: its button hides, and the pause button replaces it while the
        // supporter options close.
        _btnStart.gameObject.SetActive (false);
        _btnPause.gameObject.SetActive (true);
        _SupporterBg.gameObject.SetActive (false);

        doorL.Play ("DoorL");
        doorR.Play ("DoorR");
        return;
      }

      if (btn == _btnExit) {
        SceneManager.Instance.replaceScene ("WorriesWorld");
      }
    }

    /// <summary>
    /// The reassignment is needed because a failed TryParse leaves 0. For example, "abc" in the
    /// attack field yields 10, not 0.
    /// </summary>
    void DoSetupSupporter() {

      float atk = defaultAtk;
      if (!string.IsNullOrEmpty (_atkInputField.text)) {
        if (!float.TryParse (_atkInputField.text, out atk)) atk = defaultAtk;
      }

      float move = defaultMove;
      if (!string.IsNullOrEmpty (_moveInputField.text)) {
        if (!float.TryParse (_moveInputField.text, out move)) move = defaultMove;
      }

      float range = defaultRange;
      if (!string.IsNullOrEmpty (_rangeInputField.text)) {
        if (!float.TryParse (_rangeInputField.text, out range)) range = defaultRange;
      }

      float atkSpd = defaultSpeed;
      if (!string.IsNullOrEmpty (_atkSpdInputField.text)) {
        if (!float.TryParse (_atkSpdInputField.text, out atkSpd)) atkSpd = defaultSpeed;
      }

      // Arguments go as attack, attack speed, range, move, which is not the order the fields were
      // read.
      ShootMgr.instance.SetSupporterData (atk, atkSpd, range, move);
    }
  
    /// <summary>
    /// Also reveals the panel that contains the exit button.
    /// </summary>
    public void PrintSummary(string s)
    {
      _txtSummary.text = s;
      _summaryBg.gameObject.SetActive (true);
    }

    public void ChangeTime(TimeSpan time)
    {
      // Seconds are zero-padded, minutes are not, and hours are dropped, so 1 h 2 min 5 s shows as
      // "Time: 2:05".
      _txtTime.text = string.Format ("Time: {0}:{1:00}", time.Minutes, time.Seconds);
    }

    public void ChangePlayerHP(float hp, float maxHp)
    {
      // Default float formatting is used, so 37.5 of 100 shows as "HP: 37.5/100".
      _txtHp.text = string.Format ("HP: {0}/{1}", hp, maxHp);
    }

    void Update()
    {

    }
  }
}
