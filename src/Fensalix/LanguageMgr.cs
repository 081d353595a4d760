using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts are stored under key + language suffix (StaticDataManager.initLanguage adds every key
/// once per language). The chosen language is kept in PlayerPrefs.
/// </summary>
public class LanguageMgr
{
    public enum LanguageType
    {
        LANG_SC,
        LANG_TC,
        LANG_EN,
        LANG_JP,
    }

    public enum LanguageFontStyle
    {
        Title,
        Normal,
        Cute,
    }

    /// <summary>
    /// Indexed by LanguageType.
    /// </summary>
    public static string[] suffix = { "_sc", "_tc", "_en", "_jp" };

    private const string kLanguagePref = "language";
    private static LanguageMgr instance;

    private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
    // Fonts by suffix, indexed by LanguageFontStyle.
    private readonly Dictionary<string, Font[]> fonts = new Dictionary<string, Font[]>();
    private LanguageType language;

    public event Action<LanguageType> OnLangChanged;

    public static LanguageMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LanguageMgr();
            }
            return instance;
        }
    }

    private LanguageMgr()
    {
        language = (LanguageType)PlayerPrefs.GetInt(kLanguagePref, (int)LanguageType.LANG_EN);
    }

    /// <summary>
    /// A key with no text in the current language comes back unchanged.
    /// </summary>
    public static string getText(string key)
    {
        string text;
        return Instance.texts.TryGetValue(key + getSuffix(), out text) ? text : key;
    }

    public static string getSuffix()
    {
        return getSuffixByLang(Instance.language);
    }

    public static string getSuffixByLang(LanguageType type)
    {
        return suffix[(int)type];
    }

    public void addLanguageText(string key, string value)
    {
        texts[key] = value;
    }

    public LanguageType getLanguage()
    {
        return language;
    }

    public void setLanguage(LanguageType type)
    {
        language = type;
        PlayerPrefs.SetInt(kLanguagePref, (int)type);
        PlayerPrefs.Save();
        if (OnLangChanged != null)
        {
            OnLangChanged(type);
        }
    }

    /// <summary>
    /// Cycles SC, TC, EN, JP and back to SC.
    /// </summary>
    public LanguageType GetNextLang()
    {
        return (LanguageType)(((int)language + 1) % suffix.Length);
    }

    /// <summary>
    /// Titles use the normal font.
    /// </summary>
    public void initFontMapping(string langSuffix, Font normal, Font cute)
    {
        fonts[langSuffix] = new[] { normal, normal, cute };
    }

    /// <summary>
    /// Null until initFontMapping has run for the current language.
    /// </summary>
    public Font getFontByStyle(LanguageFontStyle style)
    {
        Font[] mapped;
        return fonts.TryGetValue(getSuffix(), out mapped) ? mapped[(int)style] : null;
    }

    /// <summary>
    /// The style a mapped font stands for in any language; other fonts count as Normal.
    /// </summary>
    public LanguageFontStyle getFontStyle(Font font)
    {
        foreach (var mapped in fonts.Values)
        {
            if (font != null && mapped[(int)LanguageFontStyle.Cute] == font)
            {
                return LanguageFontStyle.Cute;
            }
        }
        return LanguageFontStyle.Normal;
    }
}
