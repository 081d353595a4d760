/// <summary>
/// Holds one ranking entry's name, ranking, score, fbid and uuid as public fields, set together by
/// the second constructor or one by one.
/// </summary>
public class MiniRankingData
{
	public string name;
	public int ranking;
	public int score;
	public string fbid;
	public string uuid;
	
	public MiniRankingData()
	{
	}
	
	public MiniRankingData( string _name, int _ranking, int _score, string _fbid, string _uuid )
	{
		this.name = _name;
		this.ranking = _ranking;
		this.score = _score;
		this.fbid = _fbid;
		this.uuid = _uuid;	
	}
}
