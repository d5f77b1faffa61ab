/*
 * Reads and writes per-user tables in Firebase Realtime Database under data/<user id>. Save and
 * List first run SavePlayerRecord as a coroutine on the FirebaseSync singleton until player info
 * is marked written, then call SaveInternal or ListInternal. Before any call, the static reference
 * and FirebaseSync.Instance.user must be set, which a successful LoginWithFBToken does. Results
 * reach callbacks from ContinueWith continuations, which may not run on Unity's main thread.
 */
using JsonFx.Json;
using Firebase.Auth;
using Firebase.Database;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FirebaseDB
{
    /// <summary>
    /// Set only when the fbtoken write in SavePlayerRecord succeeds and never cleared here, so
    /// later calls skip the record write.
    /// </summary>
    private static bool isPlayerInfoInit;

    public static Firebase.Database.DatabaseReference reference;

    public FirebaseDB()
    {

    }

    public static bool IsPlayerInfoInit { get { return isPlayerInfoInit; } }

    /// <summary>
    /// 데이터 저장
    /// </summary>
    public static void Save(string table, Dictionary<string, string> field, Action<bool> callback)
    {
        Debug.Log("jdoe FirebaseDB Save playerinit? " + IsPlayerInfoInit);

        // If the record write fails, the flag stays false and SaveInternal still runs. The next
        // call writes the record again.
        if(!IsPlayerInfoInit)
        {
            SingletonMonoBehaviour<FirebaseSync>.Instance.StartCoroutine(SavePlayerRecord(() => {
                SaveInternal(table, field, callback);
            }));
            return;
        }

        SaveInternal(table, field, callback);
    }
    /// <summary>
    /// DB 에서 리스트 조회
    /// </summary>
    public static void List(string tableName, Action<Dictionary<string, string>, bool> callback)
    {
        Debug.LogFormat("jdoe FirebaseDB list({0}) start playerinit? {1}", tableName, IsPlayerInfoInit);

        if(!IsPlayerInfoInit)
        {
            SingletonMonoBehaviour<FirebaseSync>.Instance.StartCoroutine(SavePlayerRecord(() => {
                ListInternal(tableName, callback);
            }));

            return;
        }

        ListInternal(tableName, callback);
    }

    private static void SaveInternal(string table, Dictionary<string, string> field, Action<bool> callback)
    {
        Debug.LogFormat("jdoe FirebaseDB SaveInternal");

        // The dictionary becomes a JSON object at data/<user id>/fields/<table>, replacing
        // whatever was stored there.
        var jsonfield = JsonWriter.Serialize(field);
        
        reference.Child("data").Child(SingletonMonoBehaviour<FirebaseSync>.Instance.user.UserId).Child("fields").Child(table).SetRawJsonValueAsync(jsonfield).ContinueWith(task => {
            Debug.Log("jdoe firebasedb save table: " + table + " result: " + task.IsCompleted);

            if (callback != null)
                callback(task.IsCompleted && !task.IsFaulted && !task.IsCanceled);
        });
    }

    private static void ListInternal(string tableName, Action<Dictionary<string, string>, bool> callback)
    {
        Debug.LogFormat("jdoe FirebaseDB ListInternal");

        // Fetches the whole user node, not just one table, and then picks fields[tableName] out of
        // it.
        reference.Child("data").Child(SingletonMonoBehaviour<FirebaseSync>.Instance.user.UserId).GetValueAsync().ContinueWith(taskToFindUser =>
        {
            Debug.LogFormat("jdoe FirebaseDB list({0}) end complete?: {1}", tableName, taskToFindUser.IsCompleted);
            // A fault, an unfinished task, a null result or a missing node each report (null,
            // false), meaning the read failed.
            if (taskToFindUser.IsFaulted)
            {
                Debug.Log("taskToFindUser.IsFaulted: " + taskToFindUser.Exception);
                if (callback != null)
                    callback(null, false);
                return;
            }

            if (!taskToFindUser.IsCompleted)
            {
                Debug.Log("taskToFindUser.IsCompleted false: " + taskToFindUser.IsCanceled);
                if (callback != null)
                    callback(null, false);
                return;
            }

            if (taskToFindUser.Result == null)
            {
                Debug.Log("taskToFindUser.Result == null");
                if (callback != null)
                    callback(null, false);
                return;
            }

            if (!taskToFindUser.Result.Exists)
            {
                Debug.Log("taskToFindUser.Result.Exists false");
                if (callback != null)
                    callback(null, false);
                return;
            }

            var jsonData = taskToFindUser.Result.GetRawJsonValue();

            // fields maps each table name to the string dictionary that Save wrote for it.
            var record = JsonReader.Deserialize<PlayerRecord>(jsonData);
            // This chain only logs which case applies; the same test is repeated below to decide
            // the result.
            if(record == null)
            {
                Debug.LogFormat("jdoe FirebaseDB list result: {0} deserialize fail", tableName);
            }
            else if(record.fields == null)
            {
                Debug.LogFormat("jdoe FirebaseDB list result: {0} fields null", tableName);
            }
            else if(!record.fields.ContainsKey(tableName))
            {
                Debug.LogFormat("jdoe FirebaseDB list result: {0} field doesn't contain the key", tableName);
            }
            else
            {
                Debug.LogFormat("jdoe FirebaseDB list result: {0} success", tableName);
            }

            // A node that was read but lacks the table reports (null, true). The read succeeded
            // but found no data, so callers can tell an empty table from a failure.
            if (record == null || record.fields == null || !record.fields.ContainsKey(tableName))
            {
                Debug.LogFormat("jdoe FirebaseDB list result: {0} {1}", tableName, "null");

                if (callback != null)
                    callback(null, true);

                return;
            }

            Debug.LogFormat("jdoe FirebaseDB list result: {0} {1} {2}", tableName, record.playerid, record.fields.ContainsKey(tableName));
            
            if (callback != null)
                callback(record.fields[tableName], true);
        });
    }

    /// <summary>
    /// 플레이어 기본 정보 저장(fbtoken, 이름, 아이디)
    /// </summary>
    private static IEnumerator SavePlayerRecord(Action callback = null)
    {
        Debug.LogFormat("jdoe FirebaseDB Saveplayerrecord");

        // Each value is JSON-serialized so SetRawJsonValueAsync receives a JSON string literal.
        // Missing prefs become empty strings.
        string playerid = JsonWriter.Serialize(PlayerPrefs.GetString("DATASYNC_FB_USERID", string.Empty));
        // Counts finished writes. It is incremented with Interlocked because continuations may run
        // on other threads while the coroutine polls it.
        int done = 0;

        reference.Child("data").Child(SingletonMonoBehaviour<FirebaseSync>.Instance.user.UserId).
            Child("playerid").SetRawJsonValueAsync(playerid).ContinueWith(task =>
            {
                System.Threading.Interlocked.Increment(ref done);
            });

        string playername = JsonWriter.Serialize(PlayerPrefs.GetString("DATASYNC_FB_USERNAME", string.Empty));

        reference.Child("data").Child(SingletonMonoBehaviour<FirebaseSync>.Instance.user.UserId).
            Child("playername").SetRawJsonValueAsync(playername).ContinueWith(task =>
            {
                System.Threading.Interlocked.Increment(ref done);
            });

        string fbtoken = JsonWriter.Serialize(PlayerPrefs.GetString("FB_TOKEN", string.Empty));

        reference.Child("data").Child(SingletonMonoBehaviour<FirebaseSync>.Instance.user.UserId).
            Child("fbtoken").SetRawJsonValueAsync(fbtoken).ContinueWith(task => 
            {
                System.Threading.Interlocked.Increment(ref done);

                // Only the fbtoken write decides isPlayerInfoInit; the playerid and playername
                // results are not checked.
                if(task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
                {
                    isPlayerInfoInit = true;
                }
            });

        // Polls once per frame until all three writes finish, whether they succeed or fail. The
        // callback then runs from the coroutine.
        while (done < 3)
            yield return new WaitForEndOfFrame();
        
        Debug.LogFormat("jdoe FirebaseDB Saveplayerrecord end, result: {0}", IsPlayerInfoInit);
        
        if (callback != null)
            callback();
    }
}
