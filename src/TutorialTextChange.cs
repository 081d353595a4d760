/*
 * On Start, sets each inspector-paired Text to the localized string for its key; this happens only
 * once, so later language changes are not picked up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class TutorialTextChange : MonoBehaviour {

    [Serializable]
    class TextPair
    {
        public UnityEngine.UI.Text txt;
        public string langKey;
    };

    [SerializeField]
    List<TextPair> pair = new List<TextPair>();

	// Use this for initialization
	void Start ()
    {
		foreach (TextPair tp in pair)
        {   
            tp.txt.text = LanguageMgr.getText(tp.langKey);
        }
	}
	
	// Update is called once per frame
	void Update () {
	}
}
