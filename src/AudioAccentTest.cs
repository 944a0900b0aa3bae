using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AudioAccentTest : MonoBehaviour {
    public enum Language {Chinese, English }
    static AudioAccentTest instance;

    [SerializeField]
    string bucketAddress;
    [SerializeField]
    AudioSource source;
    [SerializeField]
    string ttsAddress = "http://api.voicerss.org/?key=YOUR_API_KEY";
    [SerializeField]
    string chinese = "&hl=zh-cn";
    [SerializeField]
    string english = "&hl=en-gb";
    [SerializeField]
    string codecAndFormat = "&c=WAV&f=12khz_16bit_mono";

    [SerializeField]
    int cacheLimit = 20;
    /// <summary>
    /// Holds cache keys in insertion or access order; ClipFromCache enqueues a key again on every
    /// hit, so a key may appear more than once and Count can exceed the number of cached clips.
    /// </summary>
    CacheQueue<string> cacheQueue = new CacheQueue<string>();
    Dictionary<string, AudioClip> cache = new Dictionary<string, AudioClip>();


    /// <summary>
    /// Requires Awake to have run on an instance first; OnFinished runs at once on a cache hit,
    /// otherwise after the download finishes.
    /// </summary>
    static public void GetClip(string text, Language language, System.Action<AudioClip> OnFinished)
    {
        instance.GetClipRoutine(text, language, OnFinished);
    }

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(TestRoutine());
    }

    IEnumerator TestRoutine()
    {
        yield return StartCoroutine(OriginTest());
        yield return StartCoroutine(CacheTestRoutine());

        yield break;
    }

    /// <summary>
    /// To test whether the Origin system, in which the given audio Clip is stored, is adequate
    /// </summary>
    IEnumerator OriginTest()
    {
        //Get a bucket clip
        string test = "test1";
        yield return StartCoroutine(ClipFromBucket(test, Language.Chinese, (clip) =>
        {
        }));

        //Fail to get a bucket clip
        test = "error";
        yield return StartCoroutine(ClipFromBucket(test, Language.Chinese, (AudioClip clip) =>
        {
        }));

        //Get a TTS clip
        test = "woot";
        yield return StartCoroutine(ClipFromTTS(test, Language.Chinese, (AudioClip clip) =>
        {
        }));

        //get the same clip from local cache
        ClearCache();
        test = "test";
        // A null clip can be cached; ClipInCache then reports a hit, and callers get null back.
        AddToCache(test, null);
    }

    /// <summary>
    /// To test whether we can get the clip then get it from the cache
    /// </summary>
    IEnumerator CacheTestRoutine()
    {
        bool finished = false;
        AudioClip clip = null;
        AudioClip clip2 = null;

        string test = "test";
        //We should hit the cache!
        ClearCache();
        GetClip(test, Language.Chinese, (AudioClip c) =>
        {
            finished = true;
            clip = c;
        });
        yield return new WaitUntil(() => finished);
        finished = false;
        GetClip(test, Language.Chinese, (AudioClip c) =>
        {
            finished = true;
            clip2 = c;
        });
        yield return new WaitUntil(() => finished);
    }

    /// <summary>
    /// Test whether overflowing the cache works
    /// </summary>
    private void CacheClearTest()
    {
        ClearCache();

        for(int i = 0; i < cacheLimit; i++)
        {
            AddToCache(i.ToString(), null);
        }

        AddToCache("tip", null);
        ClipFromCache(1.ToString());
        AddToCache("tip2", null);
    }

    public void GetClipRoutine(string text, Language language, System.Action<AudioClip> OnFinished)
    {
        //Check local cache
        if(ClipInCache(text))
        {
            OnFinished(ClipFromCache(text));
            return;
        }

        //check bucket
        StartCoroutine(ClipFromWeb(text, language, (AudioClip clip) =>
        {
            if (clip == null)
            {
                OnFinished(null);
            }
            else
            {
                // Only clips that were found are cached, so a lookup that fails is retried over
                // the network the next time.
                AddToCache(text, clip);
                OnFinished(clip);
            }
        }));
    }

    IEnumerator ClipFromWeb(string text, Language language, System.Action<AudioClip> OnFinished)
    {
        AudioClip clip = null;
        // The bucket is tried first, and the TTS service only when the bucket returns nothing.
        yield return StartCoroutine(ClipFromBucket(text, language, c => clip = c));
        if(clip == null)
        {
            yield return StartCoroutine(ClipFromTTS(text, language, c => clip = c));
        }
        OnFinished(clip);
    }

    IEnumerator ClipFromBucket(string text, Language language, System.Action<AudioClip> OnFinished)
    {
        string fullAddress = bucketAddress + WWW.EscapeURL(text) + ".wav";
        using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(fullAddress, AudioType.WAV);
        yield return www.Send();
        long httpResponseCategory = www.responseCode / 100;//1xx is informational, 2xx is success, 3xx is redirection, 4xx is client error, 5xx is server error
        // Any status but 2xx counts as a miss, as does a request that never got a response (code 0).
        if (httpResponseCategory != 2)
        {
            OnFinished(null);
        }
        else
        {
            AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
            OnFinished(clip);
        }
    }

    IEnumerator ClipFromTTS(string text, Language language, System.Action<AudioClip> OnFinished)
    {
        string fullAddr = ttsAddress + "&src=" + WWW.EscapeURL(text) + codecAndFormat ;
        switch(language)
        {
            case Language.Chinese:
                fullAddr += chinese;
                break;
            case Language.English:
                fullAddr += english;
                break;
        }

        using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(fullAddr, AudioType.WAV);
        yield return www.Send();
        long httpResponseCategory = www.responseCode / 100;//1xx is informational, 2xx is success, 3xx is redirection, 4xx is client error, 5xx is server error
        if (httpResponseCategory != 2)
        {
            OnFinished(null);
        }
        else
        {
            AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
            OnFinished(clip);
        }
    }

    bool ClipInCache(string text)
    {
        return cache.ContainsKey(text);
    }
    AudioClip ClipFromCache(string text)
    {
        if (ClipInCache(text))
        {
            cacheQueue.Enqueue(text);
            return cache[text];
        }

        return null;
    }

    void AddToCache(string text, AudioClip clip)
    {
        if (!ClipInCache(text))
        {
            cache.Add(text, clip);
            cacheQueue.Enqueue(text);
            CheckCache();
        }
    }
    void CheckCache()
    {
        // Evicts the oldest queue entries first; cacheLimit counts queue entries, not distinct
        // clips.
        while(cacheQueue.Count > cacheLimit)
        {
            string textKey = cacheQueue.Dequeue();
            AudioClip clip = cache[textKey];
            // Removes the key from the dictionary so that a repeated queue entry for the same key
            // fails the lookup only after this point.
            Destroy(clip);
            cache.Remove(textKey);
        }
    }

    void ClearCache()
    {
        while (cacheQueue.Count > 0)
        {
            string textKey = cacheQueue.Dequeue();
            AudioClip clip = cache[textKey];
            Destroy(clip);
            cache.Remove(textKey);
        }
    }
}
