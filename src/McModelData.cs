/*
 * Holds a model's id, code and prefab name, and fetches the prefab from AAssetBundleController on
 * first use, passing the prefab name as both arguments. The sprite and texture names are also
 * derived from the prefab name.
 */
using UnityEngine;

public class McModelData{

	private int id;
	private string code;
	private string prefabName;
	private string texture;
	private float mouthFrontOffset;

	private GameObject prefab;

	public McModelData(int _id, string _uid, string _name)
	{
		id = _id;
		code = _uid;
		prefabName = _name;
	}

	public int ID{
		get { return id; }
	}

	public string Code
	{
		get { return code; }
	}

	public string PrefabName
	{
		get{ return prefabName; }
	}
	public GameObject Prefab
	{
		get
		{ 
			// Unity's object test treats a destroyed object as false, so a destroyed or
			// never-loaded prefab is fetched again on the next read.
			if(!prefab)
			{
				prefab = AAssetBundleController.Instance.GetBundleAsset<GameObject>(prefabName, prefabName);
			}

			return prefab; 
		}
	}
	public Sprite TennisSprite
	{
		// The sprite name is the prefab name plus "_tennis"; a prefab "Pet" looks up "Pet_tennis".
		get { return CCSpriteController.Instance.getSpriteByName(string.Format("{0}_tennis",prefabName)); }
	}
	public string TextureName
	{
		get { return prefabName; }
	}
	public virtual void initData () {
	}
    
}
