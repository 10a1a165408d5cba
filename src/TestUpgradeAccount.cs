/*
 * Debug screen for account upgrades. An immediate-mode GUI offers one button that turns the
 * current Parse user into an email account and one that links that user to Facebook. The Facebook
 * path initializes the SDK if needed, logs in if needed, then links through a coroutine that polls
 * the Parse task every frame. Both coroutines report only whether their task faulted.
 */
using UnityEngine;
using System.Collections;
using Parse;
using Facebook;

public class TestUpgradeAccount : MonoBehaviour {

    public string email = "test@test.com";

    #region GUI
    private void OnGUI()
    {
        // The area is 100 pixels wide and starts 50 pixels left of the screen's middle, so it is
        // centered. The second area sits directly below it at y 100.
        GUILayout.BeginArea(new Rect(Screen.width / 2 - 50, 0, 100, 100));
        email = GUILayout.TextField(email);
        // This field's result is not stored, so the password sent is the fixed literal below, not
        // what is typed.
        GUILayout.TextField("test");
        if (GUILayout.Button("TestEmail"))
        {
            ChangeGuestToEmail(email, "test");
        }
        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(Screen.width / 2 - 50, 100, 100, 20));
        if (GUILayout.Button("TestFacebook"))
        {
            LinkToFacebook();
        }
        GUILayout.EndArea();
    }
    #endregion

    void LinkToFacebook()
    {
        if (!FB.IsInitialized)
        {
            // TryFBLogin is passed as Init's completion callback, so the login step waits for the
            // SDK.
            FB.Init(TryFBLogin);
        }
        else
        {
            TryFBLogin();
        }
    }

    void TryFBLogin()
    {
        // you're logged
        if (FB.IsLoggedIn)
        {
            StartCoroutine(TryLink(OnTryLinkFinished));
        }
        else
        {
            FB.Login(string.Empty, OnFBLoginComplete);
        }
    }

    void OnFBLoginComplete(FBResult res)
    {
        Debug.Log("Facebook login result: " + res.Text);

        // The link is attempted whatever the login result; only the result text is logged.
        StartCoroutine(TryLink(OnTryLinkFinished));
    }

    IEnumerator TryLink(System.Action<bool> callback)
    {
        Debug.Log("ID: " + FB.UserId + ", ExpiresAt: "+FB.AccessTokenExpiresAt.ToString("yyyy-MM-ddTHH:mm:ssZ"));

        // Links the Facebook user id, access token and expiry to the current Parse user.
        var t = ParseFacebookUtils.LinkAsync(ParseUser.CurrentUser, FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt);
        
        // Yields one frame at a time until the task finishes, so the game keeps running meanwhile.
        while (!t.IsCompleted)
            yield return null;

        if (t.IsFaulted)
            Debug.Log(t.Exception);

        if (callback != null)
            callback(t.IsFaulted);
    }

    void OnTryLinkFinished(bool faulted)
    {
        if (faulted)
            Debug.Log("faulted");
        else
            Debug.Log("linked");
    }

    void ChangeGuestToEmail(string username, string password)
    {
        // Username and email are both set to the typed value, and loginType marks the account as
        // Email before saving.
        var user = ParseManager.instance.parseUser;

        user.Username = username;
        user.Password = password;
        user["loginType"] = "Email";
        user["email"] = username;

        StartCoroutine(SaveUser(user, OnSaveCallback));
    }

    private IEnumerator SaveUser(ParseUser user, System.Action<bool> callback = null)
    {
        var t = user.SaveAsync();

        while (!t.IsCompleted)
            yield return null;

        if (callback != null)
            callback(t.IsFaulted);
    }

    private void OnSaveCallback(bool faulted)
    {
        if (faulted)
            Debug.Log("Faulted");
        else
            Debug.Log("UserSaved");
    }
}
