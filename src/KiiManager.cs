/*
 * Signs this device into Kii Cloud and keeps the player's best score in a shared bucket for the
 * leaderboard. The device-based paths build the username from the device's unique identifier and
 * use one fixed password, so registering and logging in must derive both the same way.
 * CheckIsRegisterKii starts a coroutine that tries a saved access token first. Otherwise it logs
 * in with the device account, and on a Bad request reply it registers that account with the saved
 * nickname. A token is written to PlayerPrefs only when none is saved yet. UpdateScoreToKii
 * uploads the best local score, and GetLeaderBoardFromKii passes the top entries to
 * LeaderBoardManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using UnityEngine.UI;

public class KiiManager : MonoBehaviour
{
    /// <summary>
    /// Bucket used by the score upload, the test-data writer and the leaderboard query.
    /// </summary>
    private static string BUCKET_NAME = "game_score";

    /// <summary>
    /// Components this class calls into: the leaderboard gets query results, and after registration
    /// MainControl refreshes the shown name and the nickname panel is hidden.
    /// </summary>
    public LeaderBoardManager LeaderManagerComponent;
    public MainControl MainControlComponent;
    public NickNameSystem NickNameComponent;

    // Use this for initialization
    void Start()
    {
     
    }

    /// <summary>
    /// Builds the account in memory with the nickname as display name, then registers it. On
    /// success the callback refreshes the player name, hides the nickname panel and saves the
    /// access token.
    /// </summary>
    public bool RegisterKii(string NickName)
    {
        bool IsRegisterSuccess = false;
        // Example: an identifier "AB12-CD34" becomes "ab12cd34". LoginKii and CheckIsRegister
        // compute the username the same way, so they find this account.
        string DeviceID = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
        string username = DeviceID.ToLower();
        // Must match the password in LoginKii and CheckIsRegister, or accounts registered here
        // cannot log in there.
        string password = "123456";
        // Prepare the user ID and the password.
        KiiUser.Builder builder = KiiUser.BuilderWithName(username);
        // Build the user in the memory without sending a request.
        KiiUser user = builder.Build();
        user.Displayname = NickName;

        // Register the user to Kii Cloud.
        user.Register(password, delegate (KiiUser registeredUser, Exception e) {
            // Check the result
            if (e != null)
            {
                // Something wrong happens...
                IsRegisterSuccess = false;
            }
            else
            {
                IsRegisterSuccess = true;
                // Succeeded, the user has been registered.
                MainControlComponent.RefreshPlayerName();
                NickNameComponent.gameObject.SetActive(false);
                // Get Access Token
                Dictionary<string, object> tokenDict = KiiUser.CurrentUser.GetAccessTokenDictionary();
                string access_token = (string)tokenDict["access_token"];
                // 檢查是否有儲存AccessToken
                if(access_token != string.Empty)
                {
                    // The token is written only when no token is saved yet, so an earlier token is
                    // never overwritten. Later logins use the saved token instead of the device
                    // account.
                    if (!PlayerPrefs.HasKey("AccessToken"))
                    {
                        PlayerPrefs.SetString("AccessToken",access_token);
                        PlayerPrefs.Save();
                    }
                }
            }
        });

        return IsRegisterSuccess;
    }

    /// <summary>
    /// Does nothing while a user is signed in. With a saved token it starts a token login and
    /// ignores the outcome. Otherwise it calls the LogIn overload without a callback, which returns
    /// the user directly, and saves that user's token if none is stored.
    /// </summary>
    public void LoginKii()
    {
        if (KiiUser.CurrentUser == null)
        {
            if (PlayerPrefs.HasKey("AccessToken"))
            {
                string getToken = PlayerPrefs.GetString("AccessToken");
                if (getToken != string.Empty)
                {
                    KiiUser.LoginWithToken(getToken, delegate (KiiUser user, Exception e) {
                        // Check if there is no error.
                        if (e == null)
                        {
                        }
                        else
                        {
                        }
                    });
                }
            }
            else
            {
                string DeviceID = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
                string username = DeviceID.ToLower();
                string password = "123456";

                KiiUser user;
                try
                {
                    user = KiiUser.LogIn(username, password);
                }
                catch (Exception)
                {
                    // No account for this device yet, or no answer: stay signed out.
                    return;
                }
                // Get Access Token
                Dictionary<string, object> tokenDict = user.GetAccessTokenDictionary();
                string access_token = (string)tokenDict["access_token"];
                // 檢查是否有儲存AccessToken
                if (access_token != string.Empty)
                {
                    if (!PlayerPrefs.HasKey("AccessToken"))
                    {
                        PlayerPrefs.SetString("AccessToken", access_token);
                        PlayerPrefs.Save();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Coroutine behind CheckIsRegisterKii. With a saved token it only starts a token login.
    /// Otherwise it starts an asynchronous device login and yields one frame at a time until the
    /// callback answers. If there was no error, it logs in again synchronously to get the user and
    /// save its token.
    /// </summary>
    IEnumerator CheckIsRegister()
    {
        if (PlayerPrefs.HasKey("AccessToken"))
        {
            // Use Access Token
            string getToken = PlayerPrefs.GetString("AccessToken");
            if(getToken != string.Empty)
            {
                KiiUser.LoginWithToken(getToken, delegate (KiiUser user, Exception e) {
                    // Check if there is no error.
                    if (e == null)
                    {
                    }
                    else
                    {
                    }
                });
            }
        }
        else
        {
            // Use Device ID
            string DeviceID = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
            string username = DeviceID.ToLower();
            string password = "123456";
            bool IsHaveError = false;
            // The callback captures both flags. It sets IsAnswered first, so the wait loop below
            // ends on success and on failure alike.
            bool IsAnswered = false;
            KiiUser.LogIn(username, password, delegate (KiiUser user, Exception e) {
                IsAnswered = true;
                // Check if there is no error.
                if (e == null)
                {
                }
                else
                {
                    IsHaveError = true;
                    // Errors are told apart by their message text. A network error is only logged.
                    // Bad request registers the device account with the nickname saved under
                    // NickName, or is only logged when no nickname is saved.
                    if (e.Message == "network related exception")
                    {
                        Debug.Log("11" + e.Message);
      
                    }else if(e.Message == "Bad request")
                    {
                        if (PlayerPrefs.HasKey("NickName"))
                        {
                            string getRegisterNickName = PlayerPrefs.GetString("NickName");
                            // Registration runs in the background. IsHaveError is already true, so
                            // the code after the wait loop skips the synchronous login for this
                            // attempt.
                            RegisterKii(getRegisterNickName);
                        }
                        else
                        {
                            // Go Input Username...
                            Debug.Log("22" + e.Message);
                        }
                    }
                    else
                    {
                        Debug.Log("33" + e.Message);
                    }
                }
            });
            // The answer comes on a later frame.
            while (!IsAnswered)
            {
                yield return null;
            }

            if (!IsHaveError)
            {
                // The asynchronous login's user is not kept, so a synchronous login fetches it
                // again. If that login throws, getUser stays null.
                KiiUser getUser = null;
                try
                {
                    getUser = KiiUser.LogIn(username, password);
                }
                catch (Exception)
                {
                }
                // Falls back to LoginKii, which returns at once if a user is already signed in.
                if(getUser == null)
                {
                    // Refresh Login KII...
                    LoginKii();
                }
                else
                {
                    // Get Access Token
                    Dictionary<string, object> tokenDict = getUser.GetAccessTokenDictionary();
                    string access_token = (string)tokenDict["access_token"];
                    // 檢查是否有儲存AccessToken
                    if (access_token != string.Empty)
                    {
                        if (!PlayerPrefs.HasKey("AccessToken"))
                        {
                            PlayerPrefs.SetString("AccessToken", access_token);
                            PlayerPrefs.Save();
                        }
                    }
                }
            }
            yield return null;
            yield return null;
        }
    }

    /// <summary>
    /// Returns true without waiting for the coroutine, so the login outcome shows only through its
    /// side effects.
    /// </summary>
    public bool CheckIsRegisterKii()
    {
        StartCoroutine(CheckIsRegister());
        return true;
    }

    

    /// <summary>
    /// Updates the local counters and best score, then finds this device's score object and either
    /// raises its score or creates it. Example: with SelfBestScore 30 and NowScore 20, NowScore
    /// becomes 30, so the upload carries the highest score seen on this device.
    /// </summary>
    public void UpdateScoreToKii(int NowScore)
    {
        int getPlayTimes = 0;
        // PlayTimes counts calls to this method: the first call stores 1, and each later call adds
        // 1.
        if (!PlayerPrefs.HasKey("PlayTimes"))
        {
            PlayerPrefs.SetInt("PlayTimes", 1);
            PlayerPrefs.Save();
            getPlayTimes = 1;
        }
        else
        {
            getPlayTimes = PlayerPrefs.GetInt("PlayTimes");
            getPlayTimes++;
            PlayerPrefs.SetInt("PlayTimes", getPlayTimes);
            PlayerPrefs.Save();
        }

        int getViewADTimes = 0;

        // ViewADTimes is only read here. A missing key is created as 0 and sent as 0.
        if (!PlayerPrefs.HasKey("ViewADTimes"))
        {
            PlayerPrefs.SetInt("ViewADTimes", 0);
            PlayerPrefs.Save();
        }
        else
        {
            getViewADTimes = PlayerPrefs.GetInt("ViewADTimes");
        }

        if (!PlayerPrefs.HasKey("SelfBestScore"))
        {
            PlayerPrefs.SetInt("SelfBestScore", NowScore);
            PlayerPrefs.Save();
        }
        else
        {
            int getBestScore = PlayerPrefs.GetInt("SelfBestScore");
            if (getBestScore < NowScore)
            {
                PlayerPrefs.SetInt("SelfBestScore", NowScore);
                PlayerPrefs.Save();
            }
            else
            {
                NowScore = getBestScore;
            }
        }

        string DeviceID = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
        string username = DeviceID.ToLower();
        // Prepare a bucket in the application scope.
        KiiBucket bucket = Kii.Bucket(BUCKET_NAME);
        KiiQuery q = new KiiQuery(KiiClause.Equals("user", username));

        // Query the score objects.
        Kii.Bucket(BUCKET_NAME).Query(q, delegate (KiiQueryResult<KiiObject> result, Exception e) {
            // Check the result
            if (e == null)
            {
                // Succeeded, let's retrieve the result.
                int UpdateIndex = 0;
                // The break means only the first matching object is examined. It is saved only
                // when its stored time is below NowScore, so the server's PlayTimes and
                // ViewADTimes change only when the score rises. Example: stored 25 and NowScore 30
                // updates it; stored 30 saves nothing.
                foreach (KiiObject obj in result)
                {
                    UpdateIndex++;
                    // The score lives in the time field. The double is cast to int, which drops
                    // any fraction.
                    int savedScore = (int)obj.GetDouble("time");
                    if(savedScore < NowScore)
                    {
                        obj["time"] = NowScore;
                        obj["PlayTimes"] = getPlayTimes;
                        obj["ViewADTimes"] = getViewADTimes;
                        obj.Save(delegate (KiiObject objs, Exception ee) {
                            // Check the result
                            if (ee != null)
                            {
                                // Failed to save the object, use the ee.
                                Debug.Log("Save error");
                            }
                        });
                    }
                    break;
                }

                // UpdateIndex stays 0 only when the query returned no object, and only then is a
                // new one created.
                if (UpdateIndex == 0)
                {
                    // Create the KiiObject to be saved in the bucket.
                    KiiObject myobj = bucket.NewKiiObject();
                    
                    // These fields come from KiiUser.CurrentUser, so a user must be signed in when
                    // this callback runs, or this access throws.
                    myobj["user"] = KiiUser.CurrentUser.Username;
                    myobj["NickName"] = KiiUser.CurrentUser.Displayname;
                    myobj["time"] = NowScore;
                    myobj["PlayTimes"] = getPlayTimes;
                    myobj["ViewADTimes"] = getViewADTimes;

                    // Save the score object to the bucket asynchronously.
                    myobj.Save(delegate (KiiObject obj, Exception eS) {
                        // Check the result
                        if (eS != null)
                        {
                            // Failed to save the object, use the eS.
                            Debug.Log("GameScore: Failed to create damage object: " + eS.ToString());
                        }
                        else
                        {
                            // The object has been saved in the KiiBucket succeeded.
                            Debug.Log("GameScore: Create damage object succeeded");
                        }
                    });
                }
            }
            else
            {
                // Something wrong happens...
            }

        });
    }

    /// <summary>
    /// Writes five sample objects for i from 0 to 4. For example, i = 2 gives user "0a02" and time
    /// 10. The objects have no PlayTimes or ViewADTimes fields.
    /// </summary>
    public void SaveTestDataToKii()
    {
        KiiBucket bucket = Kii.Bucket(BUCKET_NAME);
        for (int i = 0; i < 5; i++)
        {
            // Create the KiiObject to be saved in the bucket.
            KiiObject obj = bucket.NewKiiObject();
            obj["user"] = "0a0" + i;
            obj["NickName"] = "測試" + i;
            obj["time"] = i + 8;

            // Save the score object to the bucket asynchronously.
            obj.Save(delegate (KiiObject objs, Exception e) {
                // Check the result
                if (e != null)
                {
                    // Failed to save the object, use the e.
                    Debug.Log("GameScore: Failed to create damage object: " + e.ToString());
                }
                else
                {
                    // The object has been saved in the KiiBucket succeeded.
                    Debug.Log("GameScore: Create damage object succeeded");
                }
            });
        }
    }

    /// <summary>
    /// Starts a login, then queries up to 50 scores above 0, highest first. It sends names and
    /// scores as two parallel lists to LeaderBoardManager, whose page offsets run from 0 to 40 in
    /// steps of ten.
    /// </summary>
    public void GetLeaderBoardFromKii()
    {
        LoginKii();

        KiiQuery q = new KiiQuery(KiiClause.GreaterThan("time",0));
        // Sort by score in descending order.
        q.SortByDesc("time");
        // Set the maximum number of objects which can be returned by the query.
        q.Limit = 50;
        Dictionary<string, int> AllScoreList = new Dictionary<string, int>();
        Dictionary<string, int> GetScoreList = new Dictionary<string, int>();
        List<string> NamesList = new List<string>();
        List<int> ScoresList = new List<int>();

        // Query the score objects.
        Kii.Bucket(BUCKET_NAME).Query(q, delegate (KiiQueryResult<KiiObject> result, Exception e) {
            // Check the result
            if (e == null)
            {
                // Succeeded, let's retrieve the result.
                GetScoreList = new Dictionary<string, int>();
                AllScoreList = new Dictionary<string, int>();
                NamesList = new List<string>();
                ScoresList = new List<int>();

                // Rows arrive in descending time order. Only this first result page reaches the
                // board; objects from a further page go into AllScoreList instead.
                foreach (KiiObject obj in result)
                {
                    // GetScoreList keeps only the first, and therefore highest, score per
                    // nickname. NamesList and ScoresList keep every row, so a nickname can appear
                    // more than once on the board.
                    if (!GetScoreList.ContainsKey(obj.GetString("NickName")))
                    {
                        GetScoreList.Add(obj.GetString("NickName"), (int)obj.GetDouble("time"));
                    }

                    NamesList.Add(obj.GetString("NickName"));
                    ScoresList.Add((int)obj.GetDouble("time"));
                }
                // Update leadboard <---
                LeaderManagerComponent.RefreshLeaderBoardList(NamesList, ScoresList);

                // Check if the next page exists.
                if (result.HasNext)
                {
                    // If it exists, perform the query get the next result.
                    result.GetNextQueryResult(delegate (KiiQueryResult<KiiObject> resultNext, Exception e2) {
                        // Check the result
                        if (e2 == null)
                        {
                            // Succeeded, let's retrieve the result.
                            foreach (KiiObject obj in resultNext)
                            {
                                AllScoreList.Add(obj.GetString("user"), (int)obj.GetDouble("time"));
                            }
                        }
                        else
                        {
                           
                        }
                    });
                }
            }else
            {
               
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
