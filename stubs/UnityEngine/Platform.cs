// Stand-in for the Unity engine (not Unity's code): PlayerPrefs, Application, Debug, JsonUtility and
// web requests, done with .NET's own file, JSON and HTTP classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Kept in memory; Save writes them to a file beside the program, read back at the next start.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        internal static Dictionary<string, string> prefs;

        private static Dictionary<string, string> Prefs => prefs ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static int GetInt(string key) => int.TryParse(Prefs.GetValueOrDefault(key), out int value) ? value : 0;

        public static void SetInt(string key, int value) => Prefs[key] = value.ToString();

        public static string GetString(string key) => Prefs.GetValueOrDefault(key, "");

        public static void SetString(string key, string value) => Prefs[key] = value;

        public static void DeleteKey(string key) => Prefs.Remove(key);

        public static void DeleteAll() => Prefs.Clear();

        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
    }

    public static class Application
    {
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "PersistentData")).FullName;

        /// <summary>
        /// This stub only prints the link to the console, unlike Unity, which opens it in the
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility serializes fields only, while System.Text.Json here also writes and
        /// reads public properties.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) => JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) { WriteIndented = prettyPrint });
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}

namespace UnityEngine.Networking
{
    public abstract class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;

        internal bool Accepts(byte[] certificateData) => ValidateCertificate(certificateData);
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation
    {
    }

    /// <summary>
    /// Sends the request when SendWebRequest is called and has its answer before the coroutine
    /// that yields it goes on; an https server's certificate goes to the certificateHandler.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private readonly HttpRequestMessage request;
        public CertificateHandler certificateHandler;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isNetworkError, isHttpError;
        public string error;

        private UnityWebRequest(HttpRequestMessage request)
        {
            this.request = request;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formData.fields) });
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var handler = new HttpClientHandler();
            if (certificateHandler != null)
            {
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificateHandler.Accepts(certificate.GetRawCertData());
            }
            try
            {
                // The ten-second timeout is the stub's own; in Unity a request's timeout defaults
                // to 0, meaning none.
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                using var response = client.Send(request);
                downloadHandler.text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                isHttpError = !response.IsSuccessStatusCode;
                error = isHttpError ? $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}" : null;
            }
            catch (HttpRequestException e)
            {
                isNetworkError = true;
                error = e.HttpRequestError switch
                {
                    HttpRequestError.NameResolutionError => "Cannot resolve destination host",
                    HttpRequestError.SecureConnectionError => "Unable to complete SSL connection",
                    _ => "Cannot connect to destination host"
                };
            }
            catch (TaskCanceledException)
            {
                isNetworkError = true;
                error = "Request timeout";
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() => request.Dispose();
    }
}
