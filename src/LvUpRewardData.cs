/*
 * Immutable record of a level, an item id and a count, all fixed by the constructor.
 */
using UnityEngine;

public class LvUpRewardData{

	private int _lv;
	private int _itemId;
	private int _count;
	public LvUpRewardData(int lv,int itemId,int count)
	{
		_lv = lv;
		_itemId = itemId;
		_count = count;
	}

	public int Lv
	{
		get { return _lv; }
	}

	public int ItemId
	{
		get { return _itemId; }
	}
	public int Count
	{
		get { return _count; }
	}
    
}
