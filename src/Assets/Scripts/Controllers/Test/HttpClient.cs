/*
 * Sends player saves and screenshots to a web service through Unity's WWW and hands the parsed
 * JSON replies to callbacks. Each service call builds its URL from the static ServiceUrl, a path,
 * and an escaped JSONRequest in the query string. It then runs WaitForRequest as a coroutine on
 * this singleton, which waits for the request to finish and passes the body text on, or reports
 * failure. ServiceUrl has to be set before the save and upload calls. UploadPNG is itself a
 * coroutine and must be started with StartCoroutine so that it can wait for the end of the frame.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Gamelogic.Utils;
using UnityEngine;

namespace Assets.Scripts.Controllers.Test {
    public class HttpClient : Gamelogic.Singleton<HttpClient> {
        public static string ServiceUrl;

        private void Start() {
        }

        public IEnumerator UploadPNG(string uploadUrl, bool isQuestion,Action<JSONResponse> callback) {
            // ReadPixels only sees a finished image after rendering completes, so the capture
            // waits for the end of the frame.
            yield return new WaitForEndOfFrame();

            var width = Screen.width;
            var height = Screen.height;

            print("Screen: " + width + "x" + height);


            var nh = 596;
            var nw = (int) (nh * width/(float)height);

            // The texture is full screen size with no mipmaps, and ReadPixels fills it from the
            // current render target starting at (0,0).
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            var bytes = tex.EncodeToPNG();
            // Only the PNG bytes are needed after encoding, so the texture is freed right away.
            Destroy(tex);
            
            // In the editor a copy is also written one folder above the Assets folder.
            if (Application.isEditor) {
                File.WriteAllBytes(Application.dataPath + "/../SavedScreen.png", bytes);
            }

            // The request metadata travels in the query string and the image goes in the multipart
            // form field "rawImage".
            PostPNG(ServiceUrl + "file/save?request=" + new JSONRequest {
                playerId = Main.Instance.playerId,
                uploadUrl = uploadUrl,
                isQuestion = isQuestion,
            }.SerializeAndEscape(), bytes, s => {
                // On failure only the error is logged, so the caller's callback is never invoked.
                callback.Invoke(s.Deserialize<JSONResponse>());
            }, () => {
                Debug.LogError("Error");
            });
        }

        private void PostPNG(string url, byte[] bytes, Action<string> onSuccess, Action onError) {
            WWWForm form = new WWWForm();
            form.AddBinaryData("rawImage", bytes);

            var www = new WWW(url, form);
            StartCoroutine(WaitForRequest(www, onSuccess, onError));
        }

        /// <summary>
        /// An empty or null playerId returns at once with no request and no callback. The body
        /// carries the save version, the serialized save and the force flag as JSON that is not
        /// escaped.
        /// </summary>
        public void UpdateSave(string playerId, Save save, Action<JSONResponse> callback, bool force = false) {
            if (string.IsNullOrEmpty(playerId)) {
                return;
            }
            var url = ServiceUrl + "save/update?request=" + new JSONRequest {playerId = playerId}.SerializeAndEscape();
			var data = new JSONRequest {playerId = playerId, version = save.version, json = save.Serialize(), force = force}.Serialize();
			
            PostUrl(url, data, s => {
                callback.Invoke(s.Deserialize<JSONResponse>());
            }, () => {
                Debug.LogError("Error");
            });
        }

        public void GetSave(string playerId, Action<JSONResponse> callback) {
            var url = ServiceUrl + "save/get?request=" + new JSONRequest {playerId = playerId}.SerializeAndEscape();
            FetchUrl(url, s => {
                callback.Invoke(s.Deserialize<JSONResponse>());
            }, () => {
                Debug.LogError("Error");
            });
        }

        public void FetchUrl(string url, Action<string> onSuccess, Action onError) {
            var www = new WWW(url);
            StartCoroutine(WaitForRequest(www, onSuccess, onError));
        }

        public void PostUrl(string url, string data, Action<string> onSuccess, Action onError) {
            var www = new WWW(url, Encoding.UTF8.GetBytes(data));
            StartCoroutine(WaitForRequest(www, onSuccess, onError));
        }

        /// <summary>
        /// yield return www suspends until the download ends. A non-null error goes to onError, and
        /// otherwise the response text goes to onSuccess.
        /// </summary>
        private IEnumerator WaitForRequest(WWW www, Action<string> onSuccess, Action onError) {
            yield return www;
            // check for errors
            if (www.error != null) {
                Debug.Log("WWW Error: " + www.error);
                onError.Invoke();
            } else {
                var end = www.url.IndexOf('?');
                end = end < 0 ? www.url.Length : end;
                var url = www.url.Substring(ServiceUrl.Length, end - ServiceUrl.Length);
               
                onSuccess.Invoke(www.text);
            }
        }

        public void GetTexture(string url, Action<Texture2D> callback) {
            // Start a download of the given URL
            var www = new WWW(url);

            // wait until the download is done
            StartCoroutine(WaitForTexture2D(www, callback));
        }

        /// <summary>
        /// On error this only logs, and the callback is not called.
        /// </summary>
        public IEnumerator WaitForTexture2D(WWW www, Action<Texture2D> callback) {
            yield return www;
            // check for errors
            if (www.error != null) {
                Debug.Log("WWW Error: " + www.error);
            } else {
                callback.Invoke(www.texture);
            }
        }
    }

    /// <summary>
    /// The same shape serves every request, and fields that are not set keep their defaults.
    /// </summary>
    public class JSONRequest {
        public string playerId;
        public string uploadUrl;
        public bool isQuestion;
        public int version;
        public string json;
        public bool force;

        public string SerializeAndEscape() {
            return FileUtils.SerializeAndEscape(this);
        }
    }

    public class JSONResponse {
        public int version;
        public string json;
        public string error;
    }
	
	
}
