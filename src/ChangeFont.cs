/*
 * Swaps fonts on every Text under this object, inactive ones included, for the fonts LanguageMgr
 * supplies, and it runs once from Awake. InitFont can be called again to pick up children added
 * later, because FindAllText rebuilds the list before ChangeFontByLang walks it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ChangeFont : MonoBehaviour
{
    Text[] allText;

    void Awake() {
        InitFont();
    }

    void Start()
    {
    }

    public void InitFont() {
        FindAllText();
        ChangeFontByLang();
    }

    public void FindAllText() {
        allText = transform.GetComponentsInChildren<Text>(true);
    }

    public void ChangeFontByLang() {
        for (int i = 0; i < allText.Length; i++) {
            allText[i].font.RequestCharactersInTexture(allText[i].text, allText[i].fontSize, allText[i].fontStyle);

            // Only fonts whose first family name matches one of these two names are remapped, to
            // Title and Normal respectively; every other Text keeps its font but is still
            // refreshed.
            if (allText[i].font.fontNames[0].Equals("Armageda Wide")) {
                allText[i].font = LanguageMgr.Instance.getFontByStyle(LanguageMgr.LanguageFontStyle.Title);
            } else if (allText[i].font.fontNames[0].Equals("Beautiful Heartbeat")) {
                allText[i].font = LanguageMgr.Instance.getFontByStyle(LanguageMgr.LanguageFontStyle.Normal);
            }

            // Puts the text's characters into the new font's texture and marks the Text dirty, so
            // it rebuilds its mesh with the new glyphs.
            allText[i].font.RequestCharactersInTexture(allText[i].text, allText[i].fontSize, allText[i].fontStyle);
            allText[i].FontTextureChanged();
            allText[i].SetAllDirty();
            allText[i].SetVerticesDirty();
        }
    }

    void Update()
    {

    }
}
