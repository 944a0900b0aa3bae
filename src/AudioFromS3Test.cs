/*
 * On start, downloads one MPEG audio clip from the serialized address and plays it once through
 * the audio source, or shows the response code in the text field instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AudioFromS3Test : MonoBehaviour {

    [SerializeField]
    string address;
    [SerializeField]
    Text output;
    [SerializeField]
    AudioSource source;
    

    IEnumerator Start()
    {
        using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(address, AudioType.MPEG);
        yield return www.Send();
        // Integer division by 100 keeps only the status class, e.g. 200 gives 2 and 404 gives 4.
        long httpResponseCategory = www.responseCode / 100;

        // For any status but 2xx (0 when no response came), the code is shown instead of the clip.
        if (httpResponseCategory != 2)
        {
            output.text = "HTTP Response: " + www.responseCode;
        }
        else
        {
            AudioClip myClip = DownloadHandlerAudioClip.GetContent(www);
            output.text = "Retrieved";
            source.PlayOneShot(myClip);
        }
    }
}
