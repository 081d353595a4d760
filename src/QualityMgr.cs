/*
 * MonoBehaviour singleton that stores itself in Awake and keeps the quality level under the
 * PlayerPrefs key "QualityLv", with Mid as the default. Assigning QualityLv saves the value,
 * applies it to Unity's QualitySettings, and raises the static qualityChange event. Load assigns
 * through that setter, so startup also saves, applies and notifies.
 */
using UnityEngine;


public delegate void OnQualityChanged(McDef.QualityLv lv );

public class QualityMgr : MonoBehaviour {

    static QualityMgr _instance;
    public static QualityMgr Instance
    {
        get
        {
            return _instance;
        }
    }
    McDef.QualityLv _qualityLevel;
    public static event OnQualityChanged qualityChange;
    // Use this for initialization
    void Awake()
    {
        _instance = this;
        Load();
    }

    public McDef.QualityLv QualityLv
    {
        get
        {
            return _qualityLevel;
        }
        set
        {
            _qualityLevel = value;
            Save();
            ChangeQualitySetting();
            // The event is null when nothing has subscribed, so it is checked before raising.
            if (qualityChange != null)
            {
                qualityChange(_qualityLevel);
            }
            
        }
    }

    public void Save()
    {
        PlayerPrefs.SetInt("QualityLv", (int)_qualityLevel);
        PlayerPrefs.Save();
    }

    public void Load()
    {
        QualityLv = (McDef.QualityLv)PlayerPrefs.GetInt("QualityLv", (int)McDef.QualityLv.Mid);
    }

    private void ChangeQualitySetting()
    {
        // Low maps to Unity quality index 0, and every other level maps to index 2.
        if(QualityLv == McDef.QualityLv.Low)
        {
            QualitySettings.SetQualityLevel(0);
        }
        else
        {
            QualitySettings.SetQualityLevel(2);
        }
    }
}
