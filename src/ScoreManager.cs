/*
 * Keeps one score keeper alive across scene loads that counts the current run's score, shows
 * either it or the best score on a canvas text, and syncs the best score with a web server.
 * GetScore downloads the whole score list as a bare JSON array, wraps it so JsonHelper can parse
 * it, writes the wrapped text to a local file and takes the entry matching the current user name
 * as Highscore. WriteHighscore raises Highscore when a run beats it and posts it through Upload.
 * SetupScoreManager must run in each new scene to rebind the GameManager and text references and
 * to choose, from the StartedBefore preference, between the name input and the stored name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine.Networking;
using KeyPair = System.Collections.Generic.KeyValuePair<string, string>;
using UnityEngine.UI;
using System.Threading;

public class ScoreManager : MonoBehaviour
{
    #region GameVariables
    [SerializeField]
    private int StartedBefore;
    private static readonly char[] AllowedChars = "qwertzuiopüasdfghjklöäyxcvbnmQWERTZUIOPÜASDFGHJKLÖÄYXCVBNM0123456789".ToCharArray();
    Regex Rgx = new Regex("[^a-z0-9]");
    [SerializeField]
    private int iScore = 0;
    [SerializeField]
    private int Highscore = 0;
    [SerializeField]
    private string userName;
    /// <summary>
    /// Holds the first instance that reached Awake, so that only one ScoreManager survives across
    /// scene loads.
    /// </summary>
    private static ScoreManager DuplicateCheck = null;
    /// <summary>
    /// Static, and always set to the user name in SetupScoreManager and SetUsername; Upload also
    /// falls back to the user name when it is empty.
    /// </summary>
    static string password;
    UnityEngine.Object thisLock = new UnityEngine.Object();



    #endregion
    #region Instances
    public GameManager gameManager;
    public Text ScoreText;
    public Text NameText;
    #endregion
    [Tooltip("Base address of the highscore server.")]
    public string ScoreServerURL = "https://scores.example/index.php/highscore/";
    #region ThreadingVariables
    Thread clientThread;
    bool stoppingThread = false;
    [Tooltip("Set true to build connection. Only do one connection at a Time.")]
    public bool buildConnection;
    private int messageCount;
    private bool terminateConnectionWhenShutdown = false;
    public string receivedMessage;
    string nextPath;
    string jsonString;
    public JSONMessage NextJSONMessage;
    public List<float> listPlayerPosition;
    public List<string> listPlayerPositionAndTimestamps;

    #endregion
    void Awake()
    {
        // A copy that arrives with a later scene destroys its own GameObject, but the rest of
        // Awake still runs on it because Unity destroys at the end of the frame.
        DontDestroyOnLoad(this);

        if (DuplicateCheck == null)
        {
            DuplicateCheck = this;
        }
        else
        {
            Destroy(gameObject);
        }


        StartCoroutine(GetScore());

        // This is set after the coroutine starts, which still works because GetScore only reaches
        // OverwriteNextJSON after its request has answered on a later frame.
        nextPath = Application.persistentDataPath + "/Highscores.json";
    }
    // Update is called once per frame
    void Update()
    {
        // Q clears the stored flag so that the next SetupScoreManager shows the name input again;
        // E fetches the scores again.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            PlayerPrefs.DeleteKey("StartedBefore");
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            StartCoroutine(GetScore());
        }
        // Until SetupScoreManager has found a GameManager, the score text is left untouched.
        if (gameManager == null)
        {
            return;
        }
        if (gameManager.GetCurrentGameState() == GameManager.GameState.Paused)
        {
            ScoreText.text = "Highscore: " + Highscore.ToString();
        }
        else
        {
            ScoreText.text = iScore.ToString();
        }
    }
    // Sets up the necessary components in a new Scene
    public void SetupScoreManager()
    {
        gameManager = FindObjectOfType<GameManager>();
        // Only direct children of the first Canvas found are scanned; if several children carry
        // the same tag, the last one wins.
        for (int i = 0; i < FindObjectOfType<Canvas>().transform.childCount; i++)
        {
            if (FindObjectOfType<Canvas>().transform.GetChild(i).CompareTag("ScoreText"))
            {
                ScoreText = FindObjectOfType<Canvas>().transform.GetChild(i).GetComponent<Text>();
            }
            if (FindObjectOfType<Canvas>().transform.GetChild(i).CompareTag("NameTag"))
            {
                NameText = FindObjectOfType<Canvas>().transform.GetChild(i).GetComponent<Text>();
            }
        }
        StartCoroutine(GetScore());
        // GetInt returns 0 when the key is missing, so on a first start the input field is shown;
        // any other value restores the saved name.
        StartedBefore = PlayerPrefs.GetInt("StartedBefore");
        if (StartedBefore == 0)
        {
            FindObjectOfType<InputField>().gameObject.SetActive(true);
            NameText.gameObject.SetActive(false);
        }
        else
        {
            FindObjectOfType<InputField>().gameObject.SetActive(false);
            NameText.gameObject.SetActive(true);
            userName = PlayerPrefs.GetString("userName");
            password = userName;
            NameText.text = userName;

        }
        // Every scene setup starts the run score at zero.
        iScore = 0;


    }
    /* If the last message equals empty or idle, relapse. If the message equals anything else, start the writing process. First overwrite
     * the old message with the new one (same function). Then import the json message into an object of our class for easy access*/
    private void CheckingLastMessage()
    {
        // The markers "empty" and "idle" count as no new data; any other text is saved and parsed.
        if (receivedMessage == "empty" || receivedMessage == "idle")
        {
            return;
        }
        else
        {
            jsonString = receivedMessage;
            OverwriteNextJSON();
        }
    }
    private void OverwriteNextJSON()
    {
        // Replaces the file at nextPath on each call instead of appending to it.
        File.WriteAllText(nextPath, jsonString);
        NextJSONMessage = JsonUtility.FromJson<JSONMessage>(jsonString);

    }
    void AddToMovingPlayerList()
    {

    }
    public void IncScore(int inc)
    {
        // Nothing bounds the value, so a negative inc lowers the score.
        iScore += inc;
    }
    public void WriteHighscore()
    {
        // Only a strictly higher score counts: with Highscore 12, a run of 15 sets 15 and uploads
        // it, while a run of 12 does nothing.
        if (iScore > Highscore)
        {
            if (iScore == 0)
            {
                Highscore = 0;
            }
            Highscore = iScore;
            StartCoroutine(Upload());
        }

    }
    #region Testing messages
    [Serializable]
    public class JSONMessage
    {

        public string user_name;
        public int user_score;
        public int user_scorestamp;
        public string password;
    }
    public static class JsonHelper
    {
        /// <summary>
        /// JsonUtility cannot read a top-level array, so the input must be an object with an Items
        /// array, which is the shape fixJson produces.
        /// </summary>
        public static T[] FromJson<T>(string json)
        {
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Items;
        }

        public static string ToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper);
        }

        public static string ToJson<T>(T[] array, bool prettyPrint)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper, prettyPrint);
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
    /// <summary>
    /// Starts as 100 null slots and is replaced by the parsed array in GetScore.
    /// </summary>
    JSONMessage[] messages = new JSONMessage[100];
    #endregion

    string fixJson(string value)
    {
        // For example, [{"user_name":"a"}] becomes {"Items":[{"user_name":"a"}]}.
        value = "{\"Items\":" + value + "}";
        return value;
    }
    IEnumerator GetScore()
    {
        using (UnityWebRequest www = UnityWebRequest.Get(ScoreServerURL + "getScores/all/1000000000000"))
        {
            www.certificateHandler = new AcceptAllCertificatesSignedWithASpecificKeyPublicKey();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text);
                jsonString = fixJson(www.downloadHandler.text);
                messages = JsonHelper.FromJson<JSONMessage>(jsonString);

                OverwriteNextJSON();

                // If the name occurs more than once, the last entry wins; if it is absent,
                // Highscore keeps its local value. A match overwrites Highscore even when it is
                // lower.
                for (int i = 0; i < messages.Length; i++)
                {
                    if (messages[i].user_name == userName)
                    {
                        Highscore = messages[i].user_score;

                    }
                }

            }

        }
    }
    public void Spotify()
    {
        Application.OpenURL("https://open.spotify.com/user/ufo361_official/playlist/4nehXC2oGaZahrRYpkyZ9n?si=vAesoINtT1CEx2HVLcIW_Q");
    }
    IEnumerator Upload()
    {
        WWWForm form = new WWWForm();
        // When no password has been set, the user name is sent in its place.
        if (String.IsNullOrEmpty(password))
        {
            password = userName;
        }
        form.AddField("password", password);
        form.AddField("score", Highscore);

        // The user name is appended directly to the request path.
        using (UnityWebRequest www = UnityWebRequest.Post(ScoreServerURL + "setScore/" + userName, form))
        {
            www.certificateHandler = new AcceptAllCertificatesSignedWithASpecificKeyPublicKey();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {

                // Show results as text
                Debug.Log(www.downloadHandler.text);

                Debug.Log("Form upload complete!");

            }
        }
    }
    // Funktion to set the name of a new player
    public void SetUsername(string newName)
    {   // non empty name shorter than 16 chars
        // The name must be shorter than 16 characters and contain at least one ASCII letter
        // anywhere, so "a_1" passes while "123" and "" fail.
        if (newName.Length < 16)
        {
            bool valid = Regex.IsMatch(newName, "[A-Za-z]");
            if (valid)
            {
                userName = newName;
                password = userName;
                FindObjectOfType<InputField>().gameObject.SetActive(false);
                NameText.gameObject.SetActive(true);
                NameText.text = userName;
                PlayerPrefs.SetString("userName", userName);
                // The flag and the name are stored so that later scenes skip the input, and the
                // upload then registers the name with the current Highscore.
                StartedBefore = 1;
                PlayerPrefs.SetInt("StartedBefore", 1);
                StartCoroutine(Upload());
            }
        }
    }

    /*LASTLY: SAVING PLAYER PREFERENCES WHILE QUITTING THE GAME. better to use Save instead of setting a new var individually */
    void OnApplicationQuit()
    {
        // Writes all pending PlayerPrefs changes to disk on quit.
        PlayerPrefs.Save();
    }
}
