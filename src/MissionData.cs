/// <summary>
/// Plain data holder for one mission: text, item counts, rewards, currency, category and claim
/// flag.
/// </summary>
public class MissionData
{
	public int id;
	public string content;
	public int itemId;
	public int itemCount;
	public int itemCurrent;
	public int exp;
	public int money;
	public McDef.ItemType currency;
	public int donkuId;
	public bool canClaim;
	public int catagory;
}
