/*
 * Opens outside destinations from UI button callbacks: a review page, a links page, a social
 * profile, or a pre-addressed bug-report email. Start fills the URL and mail fields, and reads the
 * review link from Act.ActData under "reviewurl", so the public Pre* handlers depend on Start
 * having run. Each handler sets AdInterstitial.IsExclusion when AdUtility.IsAd is true, then
 * passes a menu key to ReviewAction, which turns it into one Application.OpenURL call.
 */
using UnityEngine;

public class Review : MonoBehaviour
{
    public string email = "None";
    public string subject;
    string twitter_url = string.Empty;
    string review_url = string.Empty;
    string asobi_url = string.Empty;

    void Start()
    {
        twitter_url = "https://twitter.com/example_studio?lang=ja";

        review_url = Act.ActData.GetString("reviewurl");

        asobi_url = "http://links.example/apps";
        email = "support@studio.example";
        subject = "誰もいない街：不具合報告";
        // mailto URIs use percent-encoding, where "+" is not read as a space, so the "+" signs
        // that EscapeURL produces become %20. The suffix is appended after escaping and stays
        // unencoded.
        subject = WWW.EscapeURL(subject).Replace("+", "%20");
        subject += "verandroid_100";
    }

    // タップの反応を抑制するため、誰もいない街では裏でインタースティシャルを発動させない
    public void PreReview()
    {
        if (AdUtility.IsAd) {
            AdInterstitial.IsExclusion = true;
        }

        ReviewAction("Review");
    }

    public void PreAsobi()
    {
        if (AdUtility.IsAd) {
            AdInterstitial.IsExclusion = true;
        }

        ReviewAction("Asobi");
    }

    public void PreReport()
    {
        if (AdUtility.IsAd) {
            AdInterstitial.IsExclusion = true;
        }

        ReviewAction("Report");
    }

    public void PreTwitter()
    {
        if (AdUtility.IsAd) {
            AdInterstitial.IsExclusion = true;
        }

        ReviewAction("Twitter");
    }

    /// <summary>
    /// Keys other than the four cases match nothing, and nothing opens.
    /// </summary>
    void ReviewAction(string menu)
    {
        switch (menu)
        {
            case "Review":
                // The first tap stores ReviewFin as 1 in PlayerPrefs. Later taps skip that write
                // and open the same review_url.
                if (PlayerPrefs.GetInt("ReviewFin") != 1)
                {
                    PlayerPrefs.SetInt("ReviewFin", 1);
                    Application.OpenURL(review_url);
                }
                else if (PlayerPrefs.GetInt("ReviewFin") == 1)
                {
                    Application.OpenURL(review_url);
                }
                break;

            case "Report":
                // The subject was escaped in Start. The email is inserted as it stands.
                Application.OpenURL("mailto:" + email + "?subject=" + subject);
                break;

            case "Asobi":
                Application.OpenURL(asobi_url);
                break;

            case "Twitter":
                Application.OpenURL(twitter_url);
                break;
        }
    }
}
