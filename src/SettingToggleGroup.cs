/*
 * On/off setting row built from two toggles kept as opposites, a title and two labels. The state,
 * texts, interactivity and a single change listener are all set through the On toggle and its
 * pair.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingToggleGroup : FensalixUIBaseObject
{
    Text txt_title;
    Toggle tg_on;
    Toggle tg_off;
    Text txt_on;
    Text txt_off;

    public UnityEvent receiver;
    void Awake()
    {
        txt_title = GetComp<Text>("Label/Text");
        tg_on = GetComp<Toggle>("Group/On");
        tg_off = GetComp<Toggle>("Group/Off");
        txt_on = GetComp<Text>("Group/On/Text");
        txt_off = GetComp<Text>("Group/Off/Text");
    }

    public bool isOn
    {
        get
        {
            return tg_on.isOn;
        }
        set
        {
            // Sets Off first and then On, so both toggles end up opposite whatever they held
            // before.
            tg_off.isOn = !value;
            tg_on.isOn = value;
        }
    }

    public void setText(string title, string on, string off, bool ison)
    {
        txt_title.text = title;
        txt_on.text = on;
        txt_off.text = off;
        tg_on.isOn = ison;
        tg_off.isOn = !ison;
    }

    /// <summary>
    /// Replaces any earlier listeners, so only the latest action runs; it fires only on the On
    /// toggle's value changes.
    /// </summary>
    public void setListener(UnityAction<bool> action)
    {
        tg_on.onValueChanged.RemoveAllListeners();
        tg_on.onValueChanged.AddListener(action);
    }

    public bool Enable
    {
        get
        {
            // Reads only the On toggle; the setter keeps both toggles in step.
            return tg_on.interactable;
        }
        set
        {
            tg_on.interactable = value;
            tg_off.interactable = value;
        }
    }
}
