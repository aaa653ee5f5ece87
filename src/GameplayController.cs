using System;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's state across scenes: the level played, the newest opened level and the banked coins
/// (both saved), the stars taken this level and the deaths before an ad may buy a try again.
/// </summary>
public class GameplayController : Singleton<GameplayController>
{
    private const string KEY_LEVEL = "levelOpened";
    private const string KEY_COINS = "coins";

    public int levelCurrent;
    public int levelOpened = DataManager.instance.Load<int>(KEY_LEVEL);
    public int coins = DataManager.instance.Load<int>(KEY_COINS);
    public int coinsCollected;
    public states state;
    public int deathsSinceLastTryAgain;
    public int deathsForTryAgain = 3;

    public event Action<states> onStateChanged;
    public event Action<int> onCoinsChanged;
    public event Action<int> onCoinCollected;

    void SetState(states value)
    {
        state = value;
        if (onStateChanged != null) onStateChanged(state);
    }

    public void CollectStar(int count)
    {
        coinsCollected += count;
        if (onCoinCollected != null) onCoinCollected(coinsCollected);
    }

    public void ConsumeCoins(int count)
    {
        coins -= count;
        DataManager.instance.Save(coins, KEY_COINS);
        if (onCoinsChanged != null) onCoinsChanged(coins);
    }

    /// <summary>
    /// Banks the level's stars and opens the next level when this one was the newest.
    /// </summary>
    public void LevelComplete()
    {
        int collected = coinsCollected;
        coinsCollected = 0;
        ConsumeCoins(-collected);
        if (levelCurrent == levelOpened) {
            levelOpened++;
            DataManager.instance.Save(levelOpened, KEY_LEVEL);
        }
        SetState(states.COMPLETED);
    }

    public void LevelLost()
    {
        deathsSinceLastTryAgain++;
        SetState(states.LOST);
    }

    public void TryAgain()
    {
        deathsSinceLastTryAgain = 0;
        SetState(states.PLAY);
    }

    public void Play()
    {
        levelCurrent = levelOpened;
        LoadScene("Game");
    }

    public void Reload()
    {
        LoadScene("Game");
    }

    public void Menu()
    {
        LoadScene("Menu");
    }

    // The state changes quietly: the scene being left may not handle it.
    void LoadScene(string scene)
    {
        state = states.PLAY;
        coinsCollected = 0;
        SceneManager.LoadScene(scene);
    }
}
