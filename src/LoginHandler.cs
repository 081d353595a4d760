using System;

// Signs the player in to the game's API server once per run. Until a sign-in succeeds the game
// runs offline and uploads nothing; pauseSync holds uploads back while a mini-game plays.
public static class LoginHandler
{
    static Action loggedIn;
    static Action failed;

    public static bool pauseSync { get; set; }

    public static bool onlineMode { get; private set; }

    public static void RequestLoginIfNeeded(Action onLoggedIn, Action onFailed)
    {
        if (onlineMode)
        {
            onLoggedIn();
            return;
        }

        loggedIn = onLoggedIn;
        failed = onFailed;
        APIManager.getInstance().login(success =>
        {
            onlineMode = success;
            Action callback = success ? loggedIn : failed;
            CancelLoginCallback();
            if (callback != null)
                callback();
        });
    }

    // A caller that goes away drops its callbacks; the sign-in itself still completes.
    public static void CancelLoginCallback()
    {
        loggedIn = null;
        failed = null;
    }
}
