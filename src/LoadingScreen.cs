/*
 * Runs the app's startup sequence as a chain of callbacks. The anti-hack popup comes first, then
 * the version check, then either a first-execution setup or a player update. The update path goes
 * on to leagues, a "RegisterLoginDate" server task, the daily reward check and the PvP match
 * checks, and ends on a menu panel. A first execution with no user team loads master data and
 * opens the login panel instead. While the chain runs, a random localized status line changes
 * every three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Parse;

public class LoadingScreen : MonoBehaviour {

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject, so the first instance
    /// stays the only one.
    /// </summary>
    public static LoadingScreen instance;
    private List<string> logMessages;

    public CustomPanel loginPanel;
    public CustomPanel homePanel;
    public CustomPanel singleplayerPanel;
    public CustomPanel multiplayerPanel;
    public CustomPanel firstEnvelopPanel;
    public CustomPanel dailyRewardPanel;
    public CustomPanel antihackPanel;
    public UILabel labelProgress;


    private bool isPlayerMasterClassLoaded;
    private bool isTeamMasterClassLoaded;

    private bool isDoingLogin;
    private bool justEndedMatch = false;

    /// <summary>
    /// True only when both master flags are set and no login is in progress.
    /// </summary>
    private bool canLogin
    {
        get
        {
            return isPlayerMasterClassLoaded && isTeamMasterClassLoaded && !isDoingLogin;
        }
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
    }

    void Start()
    {

        logMessages = new List<string>();
        logMessages.Add(ScriptLocalization.Get("Calentando"));
        logMessages.Add(ScriptLocalization.Get("Limpiando vestuarios"));
        logMessages.Add(ScriptLocalization.Get("Preparando la estrategia"));
        logMessages.Add(ScriptLocalization.Get("Practicando tiros libres"));
        logMessages.Add(ScriptLocalization.Get("Activando aspersores"));
        logMessages.Add(ScriptLocalization.Get("Organizando al personal"));
        logMessages.Add(ScriptLocalization.Get("Actualizando datos oficiales"));
        logMessages.Add(ScriptLocalization.Get("Preparando uniformes"));
        logMessages.Add(ScriptLocalization.Get("Practicando pases"));
        logMessages.Add(ScriptLocalization.Get("Preparando campo"));
        logMessages.Add(ScriptLocalization.Get("Clasificando jugadores"));
        logMessages.Add(ScriptLocalization.Get("Preparando ofertas"));
        logMessages.Add(ScriptLocalization.Get("Buscando nuevos talentos"));
        logMessages.Add(ScriptLocalization.Get("Preparando rueda de prensa"));

        // Menu music starts before the chain, so it plays for the whole load.
        AudioManager.instance.M_MenuMusic.LoopedPlay();

        // CheckHacks starts the asynchronous chain and returns; ChangeLogMessage then starts the
        // message rotation separately.
        CheckHacks();
        ChangeLogMessage();
    }

    void CheckHacks()
    {
        AntihackPopup.instance.Init(CheckFirstExecution);
    }

    void CheckFirstExecution()
    {
        // Both branches wait for VersionManager, which then calls the chosen continuation.
        if (GlobalManager.instance.isFirstExecution)
        {
            VersionManager.instance.Init(FirstExecution);
        }
        else
        {
            VersionManager.instance.Init(UpdatePlayers);
        }
    }

    void FirstExecution()
    {
        StartCoroutine(FirstExecutionCoroutine());
    }

    /// <summary>
    /// Keeps the screen on and fullscreen for the load. The store download starts here, but this
    /// coroutine does not wait for it.
    /// </summary>
    IEnumerator FirstExecutionCoroutine()
    {
        Screen.fullScreen = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GenericStoreManager.instance.DownloadVirtualStoreElements();
        if (PlayerManager.instance.userTeam != null)
        {
            justEndedMatch = true;
            // Each yield waits for the previous step, so players are updated only after the local
            // bundle has loaded.
            yield return StartCoroutine(PlayerManager.instance._LoadLocalBundle());
            yield return StartCoroutine(PlayerManager.instance._UpdatePlayers(PlayerUpdateCallback));
        }
        else
        {
            // With no user team there are no players to update, so only master data is loaded and
            // the login panel follows.
            LoadMasterObjects();
        }
    }

    void UpdatePlayers()
    {
        StartCoroutine(UpdatePlayersCoroutine());
    }

    IEnumerator UpdatePlayersCoroutine()
    {
        yield return StartCoroutine(PlayerManager.instance._UpdatePlayers(PlayerUpdateCallback));
    }

    /// <summary>
    /// Start is the only place in this class that starts the rotation, so after this cancel it does
    /// not restart when the object is enabled again.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke("ChangeLogMessage");
    }

    void LoadMasterObjects()
    {
        PlayerManager.instance.UpdateMasters(OnUpdateMasters);
    }

    void OnUpdateMasters()
    {
        HomePlayersManager.instance.SelectRandomPlayers();
        // The flag is cleared before the delayed move, so a later run of CheckFirstExecution takes
        // the UpdatePlayers branch.
        GlobalManager.instance.isFirstExecution = false;
        Invoke("GoToLoginPanel", 0.1f);
    }

    void ChangeLogMessage()
    {
        // Random.Range with ints excludes the upper bound, so the 14 entries give an index from 0
        // to 13.
        labelProgress.text = logMessages[Random.Range(0, logMessages.Count)];
        // The method schedules itself, repeating every 3 s until CancelInvoke in OnDisable.
        Invoke("ChangeLogMessage", 3.0f);
    }

    void GoToLoginPanel()
    {
        MenuManager.instance.MoveToPanel(loginPanel);
    }

    /// <summary>
    /// A pending daily reward is shown only when no mode flag is set. Otherwise the first set flag,
    /// in the order singleplayer, multiplayer, tutorial, is cleared and picks the panel. For
    /// example, with a reward pending and isPlayingMultiplayer true, the multiplayer panel opens,
    /// the flag becomes false and the reward waits.
    /// </summary>
    void MoveToNextPanel()
    {
        if (DailyRewardManager.instance.hasDailyRewardToCollect && !GlobalManager.instance.isPlayingTutorial && !GlobalManager.instance.isPlayingSingleplayer && !GlobalManager.instance.isPlayingMultiplayer)
        {
            MenuManager.instance.MoveToPanel(dailyRewardPanel);
        }
        else if (GlobalManager.instance.isPlayingSingleplayer)
        {
            GlobalManager.instance.isPlayingSingleplayer = false;
            MenuManager.instance.MoveToPanel(singleplayerPanel);
        }
        else if (GlobalManager.instance.isPlayingMultiplayer)
        {
            GlobalManager.instance.isPlayingMultiplayer = false;
            MenuManager.instance.MoveToPanel(multiplayerPanel);
        }
        else if (GlobalManager.instance.isPlayingTutorial)
        {
            GlobalManager.instance.isPlayingTutorial = false;
            // Returning from the tutorial asks the home panel to show its menu tutorial.
            GlobalManager.instance.showMenuTutorial = true;
            MenuManager.instance.MoveToPanel(homePanel);
        }
        else
        {
            MenuManager.instance.MoveToPanel(homePanel);
        }
    }

    void PlayerUpdateCallback()
    {
        HomePlayersManager.instance.SelectRandomPlayers();
        LeagueManager.instance.UpdateLeagues(LeagueUpdateCallback);
    }

    void LeagueUpdateCallback()
    {
        // CheckDailyReward receives the task's result dictionary.
        ParseManager.instance.CallTask("RegisterLoginDate", new Dictionary<string, object>(), CheckDailyReward, false, 5);
    }

    void CheckDailyReward(Dictionary<string, object> d)
    {
        // Results are applied only when the task is completed and not faulted. bool.Parse throws
        // unless the text is "true" or "false" in any case, and a missing key throws.
        if (!bool.Parse(d["faulted"].ToString()) && bool.Parse(d["completed"].ToString()))
        {
            DailyRewardManager.instance.CheckDailyReward(d["rewards"] as Dictionary<string, object>);
            ParseManager.instance.parseUser = d["user"] as ParseUser;
            PlayerManager.instance.userTeam.parseObject = d["team"] as ParseObject;
            GlobalManager.instance.showRatePopUp = bool.Parse(d["showRate"].ToString());
        }
        // Runs on failure as well, so the match checks and panel move still happen without fresh
        // server data.
        CheckDailyRewardCallback();
    }

    void CheckDailyRewardCallback()
    {
        // The fast-match check runs only after this check calls back, and both use the user team's
        // object id.
        MatchManager.instance.CheckUserPvPMatches(PlayerManager.instance.userTeam.ObjectId, CheckUserPvPMatchesCallback);
    }

    void CheckUserPvPMatchesCallback()
    {
        MatchManager.instance.CheckUserPvPFastMatches(PlayerManager.instance.userTeam.ObjectId, OnFinishedCheckingMatches);
    }

    void OnFinishedCheckingMatches()
    {
        MoveToNextPanel();
        GlobalManager.instance.isFirstExecution = false;
    }
}
