/*
 * Reports this device to the server in an endless loop. Each round waits 30 seconds and posts the
 * brand group id, the device id, and whether the main scene is active. It then starts the next
 * round.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;
namespace WELLELOR
{
    public class HeartBeatController : MonoBehaviour
    {
        public static HeartBeatController Init;

        string DeviceId;

        void Awake()
        {
            if (Init == null)
            {
                Init = this;
                // Kept across scene loads so the loop is not cut off by a scene change.
                DontDestroyOnLoad(gameObject);
            }
        }

        void Start()
        {
            StartCoroutine(SendHeartBeat());
        }

        IEnumerator SendHeartBeat()
        {
            Debug.Log("SendHeartBeat");
            yield return new WaitForSeconds(30f);
            string url = GlobalClass.NetworkApi + "/LoginDeviceId";
            WWWForm message = new WWWForm();
            message.AddField("groupid", GlobalClass.Brand);
            message.AddField("hardwareid", GlobalClass.DevId);
            // Sends "1" for the main scene and "2" for any other.
            if (SceneManager.GetActiveScene().name == "WELLELORMain")
            {
                message.AddField("device", "1");
            }
            else
            {
                message.AddField("device", "2");
            }
            WWW NetworkObject = new WWW(url, message);
            yield return NetworkObject;
            // Failures are only logged; the loop continues.
            if (!string.IsNullOrEmpty(NetworkObject.error))
            {
                Debug.Log(NetworkObject.error);
            }
            // Each round starts a fresh coroutine and lets this one finish, so rounds never
            // overlap.
            StartCoroutine(SendHeartBeat());
        }
    }
}
