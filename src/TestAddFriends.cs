/*
 * Debug panel for the friends backend. Each public button handler reads the user id and friend
 * name from two text inputs, checks them, and calls a named Parse cloud task through ParseManager.
 * Start must cache the UIInput components before any button is pressed. Validation logs every
 * empty field before returning, so both problems appear on one press. Each task's reply goes to a
 * matching handler that parses the faulted flag and logs one result field.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestAddFriends : MonoBehaviour
{
    /// <summary>
    /// Must carry a UIInput, which Start reads.
    /// </summary>
    public GameObject goUserId;
    public GameObject goFriendName;
    

    UIInput inputUserId;
    UIInput inputFriendName;

    void Start()
    {
        // Cached once. A button pressed before Start would find these null.
        inputUserId = goUserId.GetComponent<UIInput>();
        inputFriendName = goFriendName.GetComponent<UIInput>();
    }

    public void AddFriendButton()
    {
        Debug.Log("AddFriend button pressed");
        // Errors are collected rather than returned at the first one, so both empty fields are
        // logged on a single press.
        bool hasErrors = false;

        // GET TEXT INPUTS VALUE
        string currentUserId = inputUserId.value;
        string currentFriendName = inputFriendName.value;

        // CHECK USERID TEXT
        if (currentUserId.Length == 0)
        {
            Debug.LogError("User Id should not be empty");
            hasErrors = true;
        }

        // CHECK FRIEND NAME TEXT
        if (currentFriendName.Length == 0)
        {
            Debug.LogError("Friend Name should not be empty");
            hasErrors = true;
        }

        // CHECK SI NO HAY ERROR QUE IMPRIMA POR CONSOLA Y FINALIZE
        if (hasErrors)
        {
            // No task is sent if either field is empty.
            return;
        }

        // IF NO ERORRS
        ParseManager.instance.CallTask("AddFriend",
            new Dictionary<string, object>(){
                { "userId", currentUserId },
                { "friendNickname", currentFriendName}
            },
            OnAddFriendReply, false, 5);
    }

    /// <summary>
    /// Needs only the user id. The friend name input is ignored, and an empty id returns before any
    /// call.
    /// </summary>
    public void GetFriends()
    {
        Debug.Log("GetFriends button pressed");

        // GET TEXT INPUTS VALUE
        string currentUserId = inputUserId.value;

        // CHECK USERID TEXT
        if (currentUserId.Length == 0)
        {
            Debug.LogError("User Id should not be empty");
            return;
        }

        ParseManager.instance.CallTask("GetFriendsList",
            new Dictionary<string, object>(){
                { "userId", currentUserId }
            },
            OnGetFriendsListReply, false, 5);
    }

    public void GetFriendInfo()
    {
        Debug.Log("GetFriendInfo button pressed");
        bool hasErrors = false;

        // GET TEXT INPUTS VALUE
        string currentUserId = inputUserId.value;
        string currentFriendName = inputFriendName.value;

        // CHECK USERID TEXT
        if (currentUserId.Length == 0)
        {
            Debug.LogError("User Id should not be empty");
            hasErrors = true;
        }

        // CHECK FRIEND NAME TEXT
        if (currentFriendName.Length == 0)
        {
            Debug.LogError("Friend Name should not be empty");
            hasErrors = true;
        }

        // CHECK SI NO HAY ERROR QUE IMPRIMA POR CONSOLA Y FINALIZE
        if (hasErrors)
        {
            return;
        }

        // Same inputs and checks as AddFriendButton; only the task name and the reply handler
        // differ.
        ParseManager.instance.CallTask("GetFriendInfo",
             new Dictionary<string, object>(){
                { "userId", currentUserId },
                { "friendNickname", currentFriendName}
            },
            OnGetFriendInfoReply, false, 5);
    }

    public void DeleteFriend()
    {
        Debug.Log("DeleteFriend button pressed");
        bool hasErrors = false;

        // GET TEXT INPUTS VALUE
        string currentUserId = inputUserId.value;
        string currentFriendName = inputFriendName.value;

        // CHECK USERID TEXT
        if (currentUserId.Length == 0)
        {
            Debug.LogError("User Id should not be empty");
            hasErrors = true;
        }

        // CHECK FRIEND NAME TEXT
        if (currentFriendName.Length == 0)
        {
            Debug.LogError("Friend Name should not be empty");
            hasErrors = true;
        }

        // CHECK SI NO HAY ERROR QUE IMPRIMA POR CONSOLA Y FINALIZE
        if (hasErrors)
        {
            return;
        }

        // IF NO ERORRS
        ParseManager.instance.CallTask("DeleteFriend",
            new Dictionary<string, object>(){
                { "userId", currentUserId },
                { "friendNickname", currentFriendName}
            },
            OnDeletedFriendReply, false, 5);
    }

    // reply methods
    void OnAddFriendReply(Dictionary<string, object> t)
    {
        // faulted is read as text and parsed, so the reply must contain a faulted entry reading
        // True or False in any letter case. Otherwise the indexer or bool.Parse throws.
        if (!bool.Parse(t["faulted"].ToString()))
            Debug.Log("Completed: true | Task: " + t["description"]);
        else
            Debug.Log("Completed: false");
    }

    void OnGetFriendsListReply(Dictionary<string, object> t)
    {
        // On success, logs the friendsList entry. The other handlers log description or friendInfo
        // instead.
        if (!bool.Parse(t["faulted"].ToString()))
            Debug.Log("Completed: true | Task: " + t["friendsList"]);
        else
            Debug.Log("Completed: false");
    }

    void OnGetFriendInfoReply(Dictionary<string, object> t)
    {
        if (!bool.Parse(t["faulted"].ToString()))
            Debug.Log("Completed: ture | Task: " + t["friendInfo"]);
        else
            Debug.Log("Completed: false");
    }

    void OnDeletedFriendReply(Dictionary<string, object> t)
    {
        if (!bool.Parse(t["faulted"].ToString()))
            Debug.Log("Completed: true | Task: " + t["description"]);
        else
            Debug.Log("Completed: false");
    }
}
