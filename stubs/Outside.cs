// Stand-ins for the outside packages: an ad network (AdNetworksManager; the host sets what its next
// rewarded video does) and a native popup (MNPopup: Show prints it and keeps it as the last one shown).
using System;
using UnityEngine;

namespace Oblius.Assets.AllInOneAdnetworks
{
    public class AdNetworksManager
    {
        public static AdNetworksManager instance = new AdNetworksManager();
        public bool adsDisabled { get; private set; }
        public bool videoLoaded;
        public bool videoWatchedInFull;

        public void DisableAds() { adsDisabled = true; }
        public bool RewardedVideoLoaded() { return videoLoaded; }
        public void ShowRewardedVideo(Action<bool> onClosed) { onClosed(videoWatchedInFull); }
    }
}

public class MNPopup
{
    public static MNPopup last;
    public string title, message;

    public MNPopup(string title, string message) { this.title = title; this.message = message; }
    public void AddAction(string title, Action action) { }
    public void AddDismissListener(Action listener) { }
    public void Show()
    {
        last = this;
        Debug.Log("Popup: " + title + ": " + message);
    }
}
