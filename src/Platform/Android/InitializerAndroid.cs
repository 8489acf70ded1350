/*
 * Runs a license check as a coroutine and records the outcome in public fields for the caller to
 * read. It waits up to awaitingResponseDuration seconds for CheckLVL, then acts on the result.
 * Licensed responses are cached to response.dat. A not-licensed response clears the cache, opens
 * the check's URL and sets quitOnFocusChanged. Unhandled codes clear the cache and quit. On a
 * timeout or a network or server error it falls back to the cache, revalidates it through
 * ProcessMessage, and sets showMessage when the cache is missing or rejected.
 */
using UnityEngine;
using System.Collections;

namespace Platform.Android {
    [CreateAssetMenu(menuName = "Platform/Android/Initializer")]
    public class InitializerAndroid : ScriptableObject {
        public TextAsset binderLVL;
        [TextArea(2, 7)]
        public string publicKeyLVL;

        public bool debug = false;
        public bool initialized = false;
        /// <summary>
        /// Timeout in seconds, accumulated from Time.deltaTime across frames.
        /// </summary>
        public float awaitingResponseDuration = 3;
        private CheckLVL checkLVL;
        private bool checkCache = false;

        /// <summary>
        /// Stays 0 unless the cache fallback fails. It is then 1 when the original result was
        /// ErrorNoInternet, and 2 for any other result, including a timeout while still awaiting.
        /// </summary>
        public int showMessage;
        public bool quitOnFocusChanged = false;

        public IEnumerator Initialize() {
           
            checkLVL = new CheckLVL(binderLVL, publicKeyLVL);
            checkLVL.Check();
            initialized = false;
            checkCache = false;

            showMessage = 0;

            // Not reset between the two loops, so both draw on one shared timeout budget.
            float waitDuration = 0;
            LVLResponseCacher cacher = new LVLResponseCacher(Application.persistentDataPath + "/response.dat");

            // Yields one frame at a time until CheckLVL has a result. A timeout sets initialized,
            // which skips the switch loop and goes straight to the cache.
            while (!checkLVL.ReceivedResult) {
                Debug.Log("LVL check ongoing:" + checkLVL.Result);
                yield return null;
                waitDuration += Time.deltaTime;
                if (waitDuration > awaitingResponseDuration) {
                    Debug.Log("Aborting waiting for response from LVL.");
                    initialized = true;
                    checkCache = true;
                    break;
                }
            }
                 
            // Every case except AwaitingResponse sets initialized, so one pass normally decides.
            // AwaitingResponse keeps looping until the timeout.
            while (!initialized) {
                yield return null;
                switch (checkLVL.Result) {
                    case (CheckLVL.ResponseCode.AwaitingResponse):
                        Debug.Log("LVL check ongoing:" + checkLVL.Result);
                        waitDuration += Time.deltaTime;
                        if (waitDuration > awaitingResponseDuration) {
                            Debug.Log("Aborting waiting for response from LVL.");
                            initialized = true;
                            checkCache = true;
                        }
                        break;
                    case (CheckLVL.ResponseCode.Licensed): //licensed!
                    case (CheckLVL.ResponseCode.LicensedOldKey): //licensed!
                        Debug.Log("LVL check OK:" + checkLVL.Result);
                        initialized = true;
                        byte[] bytes = null;
                        byte[] signature = null;
                        // The signed message and signature are stored with the code so a later
                        // start can revalidate them from the cache.
                        checkLVL.GetEncodedMessage(out bytes, out signature);
                        cacher.WriteResponse((int)checkLVL.Result, bytes, signature);
                        break;
                    case (CheckLVL.ResponseCode.NotLicensed):
                        Debug.Log("LVL check FAILED:" + checkLVL.Result);
                        // Clearing the cache first stops an older licensed response from being
                        // used as a fallback later.
                        cacher.DeleteResponse();
                        checkLVL.ShowURL();
                        Debug.Log("Returned from webview.");
                        initialized = true;
                        quitOnFocusChanged = true;
                        break;
                    case (CheckLVL.ResponseCode.ErrorNoInternet):
                        Debug.Log("LVL check No Internet:" + checkLVL.Result);
                        initialized = true;
                        checkCache = true;
                        break;
                    case (CheckLVL.ResponseCode.ErrorServerFailure):
                    case (CheckLVL.ResponseCode.ErrorContactingServer):
                        Debug.Log("LVL check Google server down:" + checkLVL.Result);
                        initialized = true;
                        checkCache = true;
                        break;
                    default:
                        Debug.Log("LVL returns a hard quit response: " + checkLVL.Result);
                        cacher.DeleteResponse();
                        Application.Quit();
                        yield break;

                }
                
            }
            if (checkCache){ //time was out or lost connection, we check the cache
                int responseCode = 0;
                byte[] message = null;
                byte[] signature = null;
                int retryCount = 0;
                CheckLVL.ResponseCode originalResponse = checkLVL.Result;
                bool cacheOK = cacher.ReadResponse(out responseCode, out message, out signature, out retryCount);
                if (cacheOK){
                    Debug.Log("we have a cached file and are processing it");
                    // retryCount goes by ref, so any change ProcessMessage makes is saved with the
                    // record written below.
                    bool lvlResultOK = checkLVL.ProcessMessage(message, signature, responseCode, ref retryCount);
                    if (lvlResultOK){
                        Debug.Log("LVL cached result is still good!");
                        cacher.WriteResponse(responseCode, message, signature, retryCount);
                     }else{
                        cacher.DeleteResponse();
                        showMessage = (originalResponse == CheckLVL.ResponseCode.ErrorNoInternet) ? 1 : 2;
                        Debug.Log("LVL cached result is outdated. Showing retry message");
                    }
                }else{
                    showMessage = (originalResponse == CheckLVL.ResponseCode.ErrorNoInternet) ? 1 : 2;
                    Debug.Log("cache doesn't exist. Showing retry message");
                }
            }
        }
        /// <summary>
        /// Returns an empty action each time, so invoking it draws nothing.
        /// </summary>
        public System.Action DebugGUI {
            get {
                return () => {
                    
                };
            }
        }
    }
}
