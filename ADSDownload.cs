using UnityEngine;
using System.Collections;
using System;
using UnityScript.Lang;

[Serializable]
public class ADSDownload : MonoBehaviour
{
    private string AdsLink;

    private string downloadedLink;
    private int adsDelay;
    private WWW wwwLink;
    private bool onceBln;
    public ADSDownload()
    {
        AdsLink = "https://www.dropbox.com/s/placeholder/ads.txt?dl=1";

    }
    public virtual IEnumerator Start()
    {
        // Clearing the key first means no earlier session's value is read this run; offline, the
        // key stays absent.
        if (PlayerPrefs.HasKey("AdsDelay"))
            PlayerPrefs.DeleteKey("AdsDelay");
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            wwwLink = new WWW(AdsLink);
            yield return wwwLink;
            downloadedLink = wwwLink.text;
            try
            {
                adsDelay = UnityBuiltins.parseInt((downloadedLink));
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // Text that fails to parse falls back to 150 seconds.
                adsDelay = 150;
            }
        }
    }
    public virtual void Update()
    {
        var isTrue = true;
        // Waits until the download finishes in Start, then clamps and saves once; onceBln blocks
        // repeats.
        if ((downloadedLink != null) && (onceBln != isTrue))
        {
            if (this.adsDelay < 30)
            {
                this.adsDelay = 30;
            }
            else if (this.adsDelay > 180)
            {
                this.adsDelay = 180;
            }
            PlayerPrefs.SetInt("AdsDelay", this.adsDelay);
            onceBln = true;
            Debug.Log((adsDelay));
        }
    }
    public virtual void Main() { }
}
