using UnityEngine;

// The base of the game's controller on the boot object.
public abstract class AppController : MonoBehaviour
{
    protected string mapplicationName;

    public abstract void initGame();
}
