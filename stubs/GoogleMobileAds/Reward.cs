// Stand-in for the Google Mobile Ads plugin: the reward handed to OnAdRewarded handlers.
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
    }
}
