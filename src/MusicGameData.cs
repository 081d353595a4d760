/// <summary>
/// Extends the mini game record with a star rating, recomputed by MusicGameLogicMgr.CalculateStar
/// whenever BestScore is set and again at the end of the constructor.
/// </summary>
public class MusicGameData : MiniGameData
{
    private int _star;

    public MusicGameData(int id, int score)
    {
        // ID is assigned first because the overridden BestScore setter computes the star from the
        // current ID.
        ID = id;
        BestScore = score;
        RefreshStar();
    }

    public int Star
    {
        get { return _star; }
        set { _star = value; }
    }

    public override int BestScore
    {
        get
        {

            return base.BestScore;
        }

        set
        {
            base.BestScore = value;
            RefreshStar();
        }
    }
    
    private void RefreshStar()
    {
        Star = MusicGameLogicMgr.CalculateStar(ID, BestScore); 
    }

}
