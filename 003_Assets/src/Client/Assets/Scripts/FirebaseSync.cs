/*
 * Signs in to Firebase Auth with a Facebook access token and, on success, sets the database root
 * that FirebaseDB uses. IsSyncOn is true only when Facebook login, Firebase sign-in and the player
 * record write all hold.
 */
using Firebase;
using Firebase.Auth;
using System;
using Facebook.Unity;
using UnityEngine;

public class FirebaseSync : SingletonMonoBehaviour<FirebaseSync>
{
    private bool isSyncOn;

    private bool isSyncSuccess = false;

    public FirebaseUser user;

    public FirebaseSync()
    {
    }

    public bool IsSyncOn { get { return FB.IsLoggedIn && isSyncOn && FirebaseDB.IsPlayerInfoInit; } }
    public void InitDB()
    {
    }

    public void LoginWithFBToken(string accessToken, Action<bool> callback)
    {
        Debug.Log("jdoe FirebaseSync accessToken received");
        
        // Stored so SavePlayerRecord can write it under fbtoken.
        PlayerPrefs.SetString("FB_TOKEN", accessToken);

        var credential = Firebase.Auth.FacebookAuthProvider.GetCredential(accessToken);
        FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(credential).ContinueWith(task => {
            // A faulted or canceled sign-in leaves user null and sync off. The callback receives
            // the same bool and is invoked without a null check, so it must be non-null.
            user = task.IsFaulted || task.IsCanceled ? null : task.Result;
            isSyncOn = user != null;
            if (isSyncOn)
                FirebaseDB.reference = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
            callback(isSyncOn);
        });
    }
}
