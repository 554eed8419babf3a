// Stand-in for the SampleAd ad service: it shows no ad, and counts the ads asked for.
using UnityEngine;

public class SampleAd : MonoBehaviour
{
    public int randNum;
    public int adsAsked;

    public void chartboostAdsInter()
    {
        adsAsked++;
    }

    public void ShowAds(int index)
    {
        adsAsked++;
    }
}
