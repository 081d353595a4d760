/*
 * Plain data record for one Plinko entry: an id, an item id and count, a slot id and a money
 * condition, all set by the constructor and all writable through properties.
 */
using UnityEngine;

public class PlinkoStaticData
{
	private int _id;
	private int _itemId;
	private int _count;
	private int _slotId;
	private int _conditionMoney;
	
	public PlinkoStaticData(int id, int itemId, int count, int slotId, int conditionMoney)
	{
		_id = id;
		_itemId = itemId;
		_count = count;
		_slotId = slotId;
		_conditionMoney = conditionMoney;
	}

	public int Id
	{
		set{ _id = value;}
		get{ return _id;}
	}
	public int ItemId
	{
		set{ _itemId = value;}
		get{ return _itemId;}
	}
	public int Count
	{
		set{ _count = value;}
		get{ return _count;}
	}
	public int SlotId
	{
		set{ _slotId = value;}
		get{ return _slotId;}
	}
	public int ConditionMoney
	{
		set{ _conditionMoney = value;}
		get{ return _conditionMoney;}
	}
}
