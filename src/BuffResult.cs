/// <summary>
/// Holds a bundle of stat bonuses plus xp and money. AddMore folds another bundle into this one,
/// field by field, so several buffs can be summed into one total.
/// </summary>
public struct BuffResult
{
    public float c; // Creativity       
    public float l; // Leadership        
    public float s; // Sociability
    public float k; // Kindness                
    public float e; // Endurance (근지구력)
    public float sta; // Stamina (근지구력+지구력)
    public float str; // STR (근력)
    public float agi; // AGI (지구력)
    public int xp;  
    public int money;  

    public BuffResult(float _c, float _l, float _s, float _k,  float _e, float _sta, float _str, float _agi, int _xp, int _money)
    {
        c = _c;
        l = _l;
        s = _s;
        k = _k;
        e = _e;
        sta = _sta;
        str = _str;
        agi = _agi;
        xp = _xp;
        money = _money;
    }

    /// <summary>
    /// Adds each field of add to the matching field here, e.g. xp 10 plus add.xp 5 gives 15.
    /// Because this is a struct, calling it on a copy leaves the original unchanged.
    /// </summary>
    public void AddMore(BuffResult add)
    {
        c = c + add.c;
        l = l + add.l ;
        s = s + add.s ;
        k = k + add.k;
        e = e + add.e;
        sta = sta + add.sta;
        str = str + add.str;
        agi = agi + add.agi;
        xp = xp + add.xp;
        money = money + add.money;
	}
}
