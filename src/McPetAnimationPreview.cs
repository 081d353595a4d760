/*
 * Fills a Dropdown with the name of every state on the editor's Animation component. It replays
 * the selected name whenever the selection changes or the replay button is clicked. Start relies
 * on the target's Awake having already fetched its Animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class McPetAnimationPreview : MonoBehaviour
{
	[SerializeField]
	private Dropdown vdropdown;
	
	[SerializeField]
	private McPetAnimationEditor targetobject;

	[SerializeField]
	private Button btnReplay;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
        Animation animation = targetobject.Animation;
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        // Enumerating a legacy Animation yields its AnimationStates, so the dropdown lists one
        // entry per clip in order.
        foreach(AnimationState state in animation)
        {
            options.Add(new Dropdown.OptionData(state.name));
        }
        vdropdown.options = options;
		
		// The int argument is not used; both handlers read vdropdown.value to find the chosen
		// option text.
		vdropdown.onValueChanged.AddListener((int a)=>{
			targetobject.playAnimationWithName(vdropdown.options[vdropdown.value].text);
		});
		
		btnReplay.onClick.AddListener(()=>{
			targetobject.playAnimationWithName(vdropdown.options[vdropdown.value].text);
		});
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
