/*
 * Runs the start-up version check. Init stores a completion callback. If none of the three Parse
 * environment objects is active yet, a JSON file of version numbers is fetched first to choose
 * which one to activate. The backend is then asked through ParseManager whether this build must or
 * should update. The reply also fills static flags for player-master data and the asset bundle
 * version. A required or recommended update shows the NewVersionPopup; otherwise, or on a faulted
 * reply, onVersionCheckedEnd runs. NotUpdateApplication quits when the update is required, and
 * otherwise hides the popup and continues.
 */
using UnityEngine;
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class VersionManager : MonoBehaviour
{
    /// <summary>
    /// Compared with the Prod, Pre and Dev numbers from the version file and sent to the backend as
    /// clientVersion; the Pre branch needs exact float equality.
    /// </summary>
    public const float version = 1.51f;

    public static VersionManager instance;

    public NewVersionPopup versionPopup;

    public Action onVersionCheckedEnd;
    public Action onUpdatePressed;
    public Action onCancelPressed;

    public GameObject gameObjectParseProd;
    public GameObject gameObjectParseDev;
    public GameObject gameObjectParsePre;
    bool isRequired;

    public static bool playerMasterDelete;
    public static bool playerMasterUpdate;

    public static int bundleVersion;
    public bool hasToDownloadBundle;

    bool hastoCheckParseVersion
    {
        get
        {
            // True only while all three environment objects are inactive. Once ActivateParse turns
            // one on, a later Init skips the fetch.
            return (!gameObjectParseDev.activeInHierarchy && !gameObjectParseProd.activeInHierarchy && !gameObjectParsePre.activeInHierarchy);
        }
    }

    private string parseVersion;
    private string versionPopUpName;

    void Awake()
    {
        Debug.Log("VersionManager - Awake");

        // A second VersionManager is not destroyed; it never becomes instance, so its
        // OnLevelWasLoaded does nothing.
        if (instance == null)
        {
            instance = this;
            versionPopUpName = versionPopup.name;
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (instance == this)
        {
            // After scene 0 reloads, the old popup reference is replaced by looking up a panel
            // with the saved name, and that panel is hidden.
            if (level == 0)
            {
                versionPopup = MenuManager.instance.GetPanel(versionPopUpName).GetComponent<NewVersionPopup> ();
                versionPopup.Hide ();
            }
        }        
    }

    public void Init(Action callback)
    {
        Debug.Log("VersionManager - Init");

        Debug.Log("Aplication target platform " + Application.platform.ToString());

        // A null callback keeps whatever callback was set earlier.
        if (callback != null)
        {
            onVersionCheckedEnd = callback;
        }

        if (hastoCheckParseVersion)
        {
            CheckParseVersion();
        }
        else
        {
            CheckClientVersionInfo();
        }
    }

    void CheckParseVersion()
    {
        StartCoroutine(CheckParseVersionCoroutine());
    }

    IEnumerator CheckParseVersionCoroutine()
    {
        Debug.Log("CheckParseVersionCoroutine - WWW call");

        WWW url = new WWW("http://puzzle-version.example/version");
        yield return url;

        if (url.error == null)
        {
            Debug.Log("URLTEXT " + url.text);
            JSONNode N = JSON.Parse(url.text);
            float prodVersion = N["Prod"].AsFloat;
            float preVersion = N["Pre"].AsFloat;
            float devVersion = N["Dev"].AsFloat;

            // With version 1.51: Prod 1.51 gives Prod. Prod 1.50 with Pre 1.51 gives Pre. Prod
            // 1.50, Pre 1.52, Dev 1.51 gives Dev. Prod 1.50, Pre 1.49, Dev 1.52 falls back to
            // Prod.
            if (version <= prodVersion)
            {
                parseVersion = "Prod";
            }
            else if (preVersion == version)
            {
                parseVersion = "Pre";
            }
            else if (version >= devVersion)
            {
                parseVersion = "Dev";
            }
            else
            {
                parseVersion = "Prod";
            }
        }
        else
        {
            Debug.Log("URLERROR " + url.error);
            //error, no comprobamos la versión. Activamos el de producción.
        }

        // After a request error, parseVersion is still null, which lands in ActivateParse's final
        // branch.
        ActivateParse(parseVersion);
        // Invoke looks the method up by its name string, so renaming CheckClientVersionInfo
        // without changing this string stops the call.
        Invoke("CheckClientVersionInfo", 0.1f);
    }

    void ActivateParse(string parseVersion)
    {
        if (parseVersion == "Dev")
        {
            gameObjectParseDev.SetActive(true);
        }
        else if (parseVersion == "Pre")
        {
            gameObjectParsePre.SetActive(true);
        }
        else
        {
            //Por defecto
            gameObjectParseProd.SetActive(true);
        }
    }
    
    void CheckClientVersionInfo()
    {
        //String to date
        System.DateTime lastDateConnected = System.DateTime.MinValue;

        if(PlayerPrefs.HasKey("lastDateConnected"))
        {
            // The stored value is written with DateTime.UtcNow.ToString() further down and read
            // back with DateTime.Parse; both use the current culture.
            lastDateConnected = System.DateTime.Parse(PlayerPrefs.GetString("lastDateConnected"));
        }

        ParseManager.instance.CallTask("GetClientVersionInfo", new Dictionary<string, object> {
            {"clientVersion", version}, {"lastDateConnected", lastDateConnected}
        }, OnClientVersionInfoChecked, true, 5);
    }

    void OnClientVersionInfoChecked(Dictionary<string, object> obj)
    {
        // The reply must contain "faulted", and when it is false also "data", "playerMasterData"
        // and "bundleVersion"; a missing key throws.
        bool faulted = Boolean.Parse(obj["faulted"].ToString());

        // On a faulted result the version is not checked and start-up continues, as when the
        // version file cannot be read.
        if (!faulted)
        {
            Dictionary<string, object> data = obj["data"] as Dictionary<string, object>;

            isRequired = Boolean.Parse(data["required"].ToString());
            
            // A required update stops here: flags, bundle version and lastDateConnected stay
            // unset, and start-up never continues, since NotUpdateApplication quits.
            if (isRequired)
            {
                versionPopup.SetRequiredUpdatePopup(isRequired);
            }
            else
            {
                bool isRecommended = Boolean.Parse(data["recommended"].ToString());

                Dictionary<string, object> playerMasterData = obj["playerMasterData"] as Dictionary<string, object>;

                playerMasterUpdate = Boolean.Parse(playerMasterData["update"].ToString());
                playerMasterDelete = Boolean.Parse(playerMasterData["delete"].ToString());
                PlayerPrefs.SetString("lastDateConnected", DateTime.UtcNow.ToString());

                bundleVersion = Int32.Parse(obj["bundleVersion"].ToString());

                // A stored BundleVersion of 7 with a server value of 7 gives false. A server value
                // of 8, or no stored key, gives true. This method never writes that key.
                hasToDownloadBundle = (PlayerPrefs.HasKey("BundleVersion") && PlayerPrefs.GetInt("BundleVersion") == bundleVersion) ? false : true;

                Debug.Log("OnClientVersionInfoChecked - BundleVersion: " + bundleVersion + " | hasToDownloadBundle: " + hasToDownloadBundle);

                // Version de cliente correcto. Continuamos .
                if (isRecommended)
                {
                    // A recommended update defers onVersionCheckedEnd until NotUpdateApplication
                    // hides the popup.
                    versionPopup.SetRequiredUpdatePopup(false);
                }
                else
                {
                    // Called without a null check, so Init must have received a callback before
                    // the reply arrives.
                    onVersionCheckedEnd();
                }
            }
        }
        else
        {
            onVersionCheckedEnd();
        }
    }

    void OnVersionChecked()
    {
        Debug.Log("OnVersionChecked");
        if (onVersionCheckedEnd != null)
        {
            onVersionCheckedEnd();
        }
    }

    public void UpdateApplication()
    {
        Debug.Log("UpdateApplication");

        Application.OpenURL("market://details?id=com.example.puzzlegame");
    }

    public void NotUpdateApplication()
    {
        // isRequired comes from the last non-faulted reply; it stays false if no such reply has
        // set it.
        if (isRequired)
        {
            Debug.Log("Close app");
            Application.Quit();
        }
        else
        {
            versionPopup.Hide();

            //Oculta versionPopup
            if(onVersionCheckedEnd != null)
                onVersionCheckedEnd();
        }
    }
}
