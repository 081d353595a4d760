/*
 * Grid cell for the thumbnail editor. Awake caches the McButton on the same object, and
 * setMainImage passes a sprite path to that button.
 */
using UnityEngine;

public class McSelfieGridViewItem : GridViewItem
{
	private McButton btn;
    public McSelfieGridViewItem() { }

	
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void Awake()
	{
		base.Awake();
		btn = GetComponent<McButton>();
	}
	
	public void setMainImage(string filename){
		btn.setSprite(filename);
	}
}
