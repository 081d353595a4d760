/*
 * Builds a debug panel whose buttons, wired once in Awake, edit the current pet's data directly.
 * Attribute and currency gains go through CalcAttribute with a fresh McBuff carrying a single
 * Range and both factors at 1.0, while the status buttons overwrite Energy, Hunger, Hygiene or
 * Sickness with fixed values. Every handler reads PlayerDataManager.Instance.PlayerData.CurrentPet
 * at click time, so it acts on whichever pet is current then rather than when the panel opened.
 * Awake also rewrites the captions of most buttons, so those texts come from code, not from the
 * prefab.
 */
using UnityEngine;
using Core.System;
using UnityEngine.UI;
using System;


class DebugDef
{
    public const int ADDExp = 10000;
}

public class DebugHUD : HUD
{
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnAddExp;
    [SerializeField] private Button btnAddFun;
    [SerializeField] private Button btnAddHunger;
    [SerializeField] private Button btnAddSleepness;
    [SerializeField] private Button btnAdd;
    [SerializeField] private Button btnADDAttrC;
    [SerializeField] private Button btnADDAttrL;
    [SerializeField] private Button btnADDAttrK;
    [SerializeField] private Button btnADDAttrS;
    [SerializeField] private Button btnADDAttrE;
    [SerializeField] private Button btnADDMoney;
    [SerializeField] private Button BtnADDGEMS;
    [SerializeField] private Button BtnSleepStatus;
    [SerializeField] private Button BtnDirtyStatus;
    [SerializeField] private Button BtnHurgryStatus;
    [SerializeField] private Button BtnSickStatus;
    [SerializeField] private Button BtnSleepStatusOut;
    [SerializeField] private Button BtnEndExercise;
    [SerializeField] private Button BtnChangePet;
    [SerializeField] private InputField inputPedID;
    /// <summary>
    /// Calls base.Awake first so HUD setup runs before any listener is added; AddListener appends,
    /// so a button given two listeners runs both on one click.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        btnClose.onClick.AddListener(() =>
        {
            dismiss();
        });


        // Each gain button builds a new McBuff and sets only one Range on it before handing it to
        // CalcAttribute with factors 1.0 and 1.0.
        btnAddExp.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Xp = new Range(100, 5000);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });


        // This button replaces the whole scene with FragmentFinder through
        // SceneManager.replaceScene instead of changing a stat.
        btnAddFun.onClick.AddListener(() =>
        {
            SceneManager.Instance.replaceScene("FragmentFinder");
        });

        btnADDAttrC.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Creativity = new Range(10, 10);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });

        btnADDAttrL.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Leadership = new Range(10, 10);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });

        btnADDAttrK.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Kindness = new Range(10, 10);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });

        btnADDAttrS.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Sociability = new Range(10, 10);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });

        btnADDAttrE.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Endurance = new Range(10, 10);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });

        btnADDMoney.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Money = new Range(100000, 10000);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });
        BtnADDGEMS.onClick.AddListener(() =>
        {
            var temp = new McBuff();
            temp.Gem = new Range(100000, 100000);
            PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(temp, 1.0f, 1.0f);
        });
        // Status buttons skip CalcAttribute and assign the pet's fields outright; Sleep sets
        // Energy to 0 and Sleep out sets it back to 100.
        BtnSleepStatus.onClick.AddListener(() =>
        {
            PlayerDataManager.Instance.PlayerData.CurrentPet.Energy = 0;
        });
        BtnHurgryStatus.onClick.AddListener(() =>
        {
            PlayerDataManager.Instance.PlayerData.CurrentPet.Hunger = 0;
        });
        BtnDirtyStatus.onClick.AddListener(() =>
        {
            PlayerDataManager.Instance.PlayerData.CurrentPet.Hygiene = 0;
        });
        // BtnSickStatus gets this listener and a second one below; a click runs both in order,
        // leaving Hygiene 0 and Sickness 100.
        BtnSickStatus.onClick.AddListener(() =>
        {
            PlayerDataManager.Instance.PlayerData.CurrentPet.Hygiene = 0;
        });
        BtnSleepStatusOut.onClick.AddListener(() =>
        {
            PlayerDataManager.Instance.PlayerData.CurrentPet.Energy = 100;
        });
        BtnSickStatus.onClick.AddListener(() =>
        {
            PlayerDataManager.Instance.PlayerData.CurrentPet.Hygiene = 0;
            PlayerDataManager.Instance.PlayerData.CurrentPet.Sickness = 100;
        });
        BtnEndExercise.onClick.AddListener(() =>
        {
            PlayerDataManager.Instance.PlayerData.CurrentPet.ReduceExercuseTime(999);
        });
        BtnChangePet.onClick.AddListener(() =>
        {
            // Parses the field at click time; text that is not a whole number makes
            // Convert.ToInt32 throw FormatException, and PID keeps its old value.
            PlayerDataManager.Instance.PlayerData.CurrentPet.PID= Convert.ToInt32(inputPedID.text);
        });
        // GetComponentInChildren returns the first Text on the button or its children, so that
        // label gets the caption; buttons not listed here keep their prefab text.
        btnADDAttrC.GetComponentInChildren<Text>().text = "C + 10";
        btnADDAttrL.GetComponentInChildren<Text>().text = "L + 10";
        btnADDAttrK.GetComponentInChildren<Text>().text = "K + 10";
        btnADDAttrS.GetComponentInChildren<Text>().text = "S + 10";
        btnADDAttrE.GetComponentInChildren<Text>().text = "E + 10";
        btnADDMoney.GetComponentInChildren<Text>().text = "$ + 10000";
        BtnADDGEMS.GetComponentInChildren<Text>().text = "Gem + 10000";
        BtnHurgryStatus.GetComponentInChildren<Text>().text = "Hungry";
        BtnDirtyStatus.GetComponentInChildren<Text>().text = "Dirty";
        BtnSleepStatus.GetComponentInChildren<Text>().text = "Sleep";
        BtnSleepStatusOut.GetComponentInChildren<Text>().text = "Sleep out";
        BtnSickStatus.GetComponentInChildren<Text>().text = "Sick";
        BtnEndExercise.GetComponentInChildren<Text>().text = "End Exercise";


    }
    // Use this for initialization
    public override void Start() {
        base.Start();
    }

    void Update() { }
}
