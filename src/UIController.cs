/*
 * Drives the game HUD and the end-of-level panels from GameplayController's events, and forwards
 * button presses back to it. Start subscribes to the state, coin and collected-coin events, and
 * OnDestroy removes the same handlers, so the two must stay in step. A lost level can offer a
 * retry behind a rewarded video: TryAgain starts the video, and TryAgainCallback resumes play and
 * spawns a new slicer once the reward is granted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oblius.Assets.AllInOneAdnetworks;

public class UIController : SingletonMono<UIController>
{
    [SerializeField]
    GameObject _panelGame;
    [SerializeField]
    GameObject _panelCompleted,_panelLost, _panelTutorial, _ButtonAdsToTryAgain;
    [SerializeField]
    Text _textProgress, _textLevel, _textStars, _textStarsGameover;
    [SerializeField]
    ParticleSystem _levelCompleteParticle;
    
    private bool isWaitRewarded;

	void Start () {
        GameplayController.instance.onStateChanged += OnStateChanged;
        GameplayController.instance.onCoinsChanged += OnStarsChanged;
        GameplayController.instance.onCoinCollected += OnStarsChanged;
        // Fills the counter once, before any event arrives; the argument is ignored.
        OnStarsChanged(0);
    }

    void OnStarsChanged(int stars) {
        // Shows banked coins plus coins collected this level, e.g. 120 and 5 display 125.
        _textStars.text = (GameplayController.instance.coins + GameplayController.instance.coinsCollected).ToString();
    }
    void OnDestroy() {
        GameplayController.instance.onStateChanged -= OnStateChanged;
        GameplayController.instance.onCoinsChanged -= OnStarsChanged;
        GameplayController.instance.onCoinCollected -= OnStarsChanged;
    }
    void OnStateChanged(states state) {
        switch (state) {
            case states.PLAY:
                _panelGame.SetActive(true);
                _panelLost.SetActive(false);
                _panelCompleted.SetActive(false);
                break;
            case states.COMPLETED:
                _levelCompleteParticle.gameObject.SetActive(true);
                // The panels change only after the 2-second wait in ShowLevelCompleteMenu; the
                // particle effect is already active by then.
                StartCoroutine(ShowLevelCompleteMenu());
                break;
            case states.LOST:
                _panelGame.SetActive(false);
                _panelLost.SetActive(true);
                _panelCompleted.SetActive(false);
                // The retry button appears once deaths since the last retry reach the threshold,
                // e.g. 3 of 3 shows it and 2 of 3 does not.
                _ButtonAdsToTryAgain.SetActive(GameplayController.instance.deathsSinceLastTryAgain >= GameplayController.instance.deathsForTryAgain);
                break;
            default: break;
        }
    }

    public IEnumerator ShowLevelCompleteMenu() {
        yield return new WaitForSeconds(2f);
        _panelGame.SetActive(false);
        _panelLost.SetActive(false);
        _panelCompleted.SetActive(true);
        _textStarsGameover.text = (GameplayController.instance.coins + GameplayController.instance.coinsCollected).ToString() ;
    }

    public void Reload() {
        GameplayController.instance.Reload();
    }
    public void Menu() {
        GameplayController.instance.Menu();
    }
    public void Play() {
        GameplayController.instance.Play();
    }
    public void TryAgain() {
        // The flag is set before the video so that TryAgainCallback acts on one result for this
        // request.
        isWaitRewarded = true;
        if (AdNetworksManager.instance.RewardedVideoLoaded())
            AdNetworksManager.instance.ShowRewardedVideo(TryAgainCallback);
        else {
            // When no rewarded video is ready, a popup asks the player to retry later and nothing
            // else changes.
            var popup = new MNPopup(Application.productName, "Rewarded video is loading, please try again later");
            popup.AddAction("Ok", delegate () {
                Debug.Log("Ok action callback");
            });

            popup.AddDismissListener(delegate () {
                Debug.Log("dismiss listener");
            });

            popup.Show();
        }

    }

    void TryAgainCallback(bool isRewarded) {
        if (!isWaitRewarded)
            return;
        // Clearing the flag makes any further callback for the same request return early.
        isWaitRewarded = false;
        if (isRewarded) {
            GameplayController.instance.TryAgain();
            // A fresh slicer is spawned after the game resumes, so play continues with one on the
            // field.
            SingletonMono<SlicerSpawnerController>.instance.SpawnNew();
        }
        else {
            var popup = new MNPopup(Application.productName, "Please watch the entire video to use this faeture");
            popup.AddAction("Ok", delegate () {
                Debug.Log("Ok action callback");
            });

            popup.AddDismissListener(delegate () {
                Debug.Log("dismiss listener");
            });

            popup.Show();
        }
        
    }
    public void SetProgress(int progress) {
        // Negative progress shows as 0%; values above 100 are not capped.
        if (progress < 0) {
            progress = 0;
        }
        _textProgress.text = progress.ToString()+"%";
    }
    public void SetLevel(int level) {
        // Levels are zero-based internally, so level 0 displays as 1.
        level++;
        _textLevel.text = level.ToString();
    }

    public void SetTutorial() {
        _panelTutorial.SetActive(true);
    }
}
