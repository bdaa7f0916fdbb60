/*
 * Fetches a remote text value at startup, parses it as an integer and stores it in PlayerPrefs
 * under "AdsDelay". Start clears the old key and downloads only when the network is reachable;
 * Update then clamps the value and writes it once.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityScript.Lang;

[Serializable]
public class ADSDownload : MonoBehaviour
{
    private string AdsLink;

    private string downloadedText;
    private int adsDelay;
    private WWW wwwLink;
    private bool delaySaved;
    public ADSDownload()
    {
        AdsLink = "https://www.dropbox.com/s/placeholder/ads.txt?dl=1";

    }
    public virtual IEnumerator Start()
    {
        // Because the old key is deleted, readers find no value until this run saves one, and
        // offline it stays absent.
        if (PlayerPrefs.HasKey("AdsDelay"))
            PlayerPrefs.DeleteKey("AdsDelay");
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            wwwLink = new WWW(AdsLink);
            yield return wwwLink;
            downloadedText = wwwLink.text;
            try
            {
                adsDelay = UnityBuiltins.parseInt(downloadedText);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                // If parsing fails, the delay falls back to 150, and Update still saves it.
                adsDelay = 150;
            }
        }
    }
    public virtual void Update()
    {
        // Waits until the download finishes in Start, then clamps and saves once; delaySaved blocks
        // repeats.
        if (downloadedText != null && !delaySaved)
        {
            // Example: a downloaded 10 becomes 30, 500 becomes 180, and 150 passes unchanged.
            if (this.adsDelay < 30)
            {
                this.adsDelay = 30;
            }
            else if (this.adsDelay > 180)
            {
                this.adsDelay = 180;
            }
            PlayerPrefs.SetInt("AdsDelay", this.adsDelay);
            delaySaved = true;
            Debug.Log(adsDelay);
        }
    }
    public virtual void Main() { }
}
