/*
 * Holds a mini game's id and best score; both properties are virtual so a subclass can react when
 * they are set.
 */
using UnityEngine;

public class MiniGameData
{

    public MiniGameData(int id, int score)
    {
        _id = id;
        _bestScore = score;
    }

    public MiniGameData()
    {
    }

    private int _id;

    public virtual int ID
    {
        get { return _id; }
        set { _id = value; }
    }

    private int _bestScore;

    public virtual int BestScore
    {
        get { return _bestScore; }
        set { _bestScore = value; }
    }
}
