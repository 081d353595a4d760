/*
 * Wraps the Facebook SDK's static FB calls in a lazily created singleton whose private constructor
 * calls FB.Init when the SDK is not yet initialized, so the first access to Instance starts
 * initialization. Sign-in and profile requests report back through the two events, while sharing
 * and invites pass the SDK result straight to the caller's delegate.
 */
using System;
using Facebook.Unity;

// The game's Facebook client: sign-in, the player's Facebook profile, sharing a link and inviting
// friends. SNID is the player's Facebook user id once signed in.
public class FacebookMgr
{
    static FacebookMgr instance;

    public static FacebookMgr Instance
    {
        get
        {
            if (instance == null)
                instance = new FacebookMgr();
            return instance;
        }
    }

    public event Action<bool> OnLoginFacebook;
    public event Action<IGraphResult> OnGetFacebookInfo;

    public string SNID { get; private set; }

    FacebookMgr()
    {
        if (!FB.IsInitialized)
            FB.Init();
    }

    public bool IsLoggedInFacebook()
    {
        return FB.IsLoggedIn;
    }

    public void LoginFacebook()
    {
        FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" }, result =>
        {
            // Success needs all three: the SDK reports a session, there is no error text, and the
            // user did not cancel. Only then is SNID updated, so a failed attempt leaves the
            // earlier id in place.
            bool success = FB.IsLoggedIn && string.IsNullOrEmpty(result.Error) && !result.Cancelled;
            if (success)
                SNID = AccessToken.CurrentAccessToken.UserId;
            if (OnLoginFacebook != null)
                OnLoginFacebook(success);
        });
    }

    public void GetFacebookInfo()
    {
        FB.API("/me?fields=id,name", HttpMethod.GET, result =>
        {
            if (OnGetFacebookInfo != null)
                OnGetFacebookInfo(result);
        });
    }

    public void ShareToFacebook(string link, string title, string description, string pictureUrl, Action<IShareResult> callback)
    {
        FB.ShareLink(new Uri(link), title, description, new Uri(pictureUrl), result => callback(result));
    }

    public void InviteFriend(Action<IAppRequestResult> callback)
    {
        FB.AppRequest(McAppController.APP_NAME, title: McAppController.APP_NAME, callback: result => callback(result));
    }
}
