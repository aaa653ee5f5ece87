/*
 * Drives whole play sessions through the Game helper and the host's text commands (press, wait,
 * down, move, up, ad), then checks the controller's state, which panels exist and what was saved.
 * Each test starts from Game.PlayLevel or Game.Start, which make a new data folder, so no test
 * sees another's saved progress. Game.Slice drags the waiting slicer from (0, -5.5) to the drop
 * point.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FlowTests
{
    /// <summary>
    /// Read on each use rather than kept, since Game.Restart clears the singleton's stored
    /// instance.
    /// </summary>
    static GameplayController game { get { return GameplayController.instance; } }

    /// <summary>
    /// A ball stands in the way of a horizontal cut from (-0.5, 1).
    /// </summary>
    static void Lose()
    {
        // Up to two balls go to (1.5, 1), on the line y = 1 that the cut then runs along.
        Game.PlaceBalls(1.5f, 1f, 1.5f, 1f);
        Game.Slice(-0.5f, 1f, 1, 0, -1, 0);
        Game.Run("wait 0.5");
    }

    [Fact]
    public void CompletingALevelBanksItsStarsAndOpensTheNext()
    {
        Game.PlayLevel(0);
        foreach (var star in Game.Stars()) {
            // Every star goes to (0, 3), above both cuts at y = 1 and y = -1.4, so all of them lie
            // on the same side of each cut.
            star.transform.position = new Vector3(0, 3);
        }
        Game.Slice(0.5f, 1f, 1, 0, -1, 0);
        Game.Run("wait 1");
        Assert.Equal(states.PLAY, game.state);
        Game.Slice(0.5f, -1.4f, 1, 0, -1, 0);
        Game.Run("wait 1");
        Assert.Equal(states.COMPLETED, game.state);
        Assert.True(Game.IsShown("LevelCompleteParticle"));
        Assert.False(Game.IsShown("PanelCompleted"));
        Game.Run("wait 1.5");
        Assert.True(Game.IsShown("PanelCompleted"));
        Assert.Equal("3", Game.Text("PanelCompleted"));

        // Restart keeps the data folder, so coins and levelOpened below come from what the program
        // saved.
        Game.Restart();
        Assert.Equal(3, game.coins);
        Assert.Equal(1, game.levelOpened);
        Game.Run("press Play");
        Assert.Equal(1, game.levelCurrent);
        Assert.Single(Object.FindObjectsOfType<Ball>());

        Game.PlaceBalls(-2f, -3.5f);
        Game.Slice(0.5f, 0f, 1, 0, -1, 0);
        // The cut at y = 0 with the ball below it must finish level 1: levelOpened rises to 2
        // while Reload plays level 1 again.
        Game.Run("wait 3", "press Reload");
        Assert.Equal(1, game.levelCurrent);
        Assert.Equal(2, game.levelOpened);
        Assert.Empty(Game.Stars());
    }

    [Fact]
    public void ABallOnARunningCutLosesAndTheRetryButtonComesAfterEnoughDeaths()
    {
        Game.PlayLevel(1);
        for (int death = 1; death <= game.deathsForTryAgain; death++) {
            Lose();
            Assert.Equal(states.LOST, game.state);
            Assert.True(Game.IsShown("PanelLost"));
            Assert.False(Game.IsShown("PanelGame"));
            Assert.Empty(Object.FindObjectsOfType<Slicer>());
            // The try-again button shows only on the death whose number equals deathsForTryAgain.
            Assert.Equal(death == game.deathsForTryAgain, Game.IsShown("ButtonAdsToTryAgain"));
            Game.Run("press Reload");
        }
    }

    [Fact]
    public void TryAgainNeedsAWholeRewardedVideo()
    {
        Game.PlayLevel(1);
        // One death short, so the Lose below is the one that shows the button.
        game.deathsSinceLastTryAgain = game.deathsForTryAgain - 1;
        Lose();

        // With no ad ready the popup mentions loading; a skipped ad leaves the game lost.
        Game.Run("ad none", "press TryAgain");
        Assert.Contains("loading", MNPopup.last.message);
        Game.Run("ad skip", "press TryAgain");
        Assert.Contains("entire video", MNPopup.last.message);
        Assert.Equal(states.LOST, game.state);

        // Only a full ad brings play back, with a new slicer waiting at (0, -5.5), the point
        // Game.Slice drags from.
        Game.Run("ad full", "press TryAgain");
        Assert.Equal(states.PLAY, game.state);
        Assert.True(Game.IsShown("PanelGame"));
        Assert.Equal(new Vector3(0, -5.5f), Game.WaitingSlicer().transform.position);

        Lose();
        Assert.False(Game.IsShown("ButtonAdsToTryAgain"));
    }

    [Fact]
    public void ReleasingOverAWaitingSlicerRotatesItWhenItMay()
    {
        Game.PlayLevel(1);
        var slicer = Game.WaitingSlicer();
        slicer.directions = new[] { new Vector2(0, 1), new Vector2(0, -1) };
        Assert.True(Game.IsShown("RotationControls"));
        // Pressing and releasing on the slicer without moving turns each direction a quarter turn
        // clockwise, so (0, 1) becomes (1, 0); the controls hide while the pointer is down.
        Game.Run("down 0 -5.5");
        Assert.False(Game.IsShown("RotationControls"));
        Game.Run("up 0 -5.5");
        Assert.True(Game.IsShown("RotationControls"));
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(-1, 0) }, slicer.directions);

        slicer.isRotateAllowed = false;
        Game.Run("down 0 -5.5", "up 0 -5.5");
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(-1, 0) }, slicer.directions);

        // A cutting slicer neither turns nor moves.
        slicer.isRotateAllowed = true;
        // The ball goes to (-2, -3.5), off the line y = 1 of the cut dropped at (0, 1) just below.
        Game.PlaceBalls(-2f, -3.5f);
        Game.Run("down 0 -5.5", "move 0 1", "up 0 1", "down 0 1", "move 1 2", "up 0 1");
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(-1, 0) }, slicer.directions);
        Assert.Equal(new Vector3(0, 1), slicer.transform.position);
    }

    [Fact]
    public void TutorialHasNoBallsItsOwnTargetAndSlicersInTurn()
    {
        Game.PlayLevel(0);
        Assert.Empty(Object.FindObjectsOfType<Ball>());
        Assert.Equal("65%", Game.Text("Progress"));
        Assert.True(Game.IsShown("PanelTutorial"));
        Assert.False(Game.IsShown("RotationControls"));
        foreach (var name in new[] { "StraightFixed 0 1", "Straight 1 0", "StraightFixed -1 -1" }) {
            Assert.Equal(name.Split(' ')[0] + "(Clone)", Game.WaitingSlicer().gameObject.name);
            // Substring from the space keeps that space, so "Straight 1 0" gives "move 1 0" and
            // "up 1 0".
            Game.Run("down 0 -5.5", "move" + name.Substring(name.IndexOf(' ')), "up" + name.Substring(name.IndexOf(' ')), "wait 1");
        }
    }

    [Fact]
    public void MenuPlayAndReloadLoadTheRightSceneAndLevel()
    {
        Game.PlayLevel(4);
        Assert.Equal("Game", Scenes.current);
        Assert.Equal(4, game.levelCurrent);
        Game.Run("press Menu");
        Assert.Equal("Menu", Scenes.current);
        Assert.Equal("0", Game.Text("Stars"));
        game.levelCurrent = 2;
        Game.Run("press Play");
        // Play starts level 4 again, not the 2 written into levelCurrent by hand.
        Assert.Equal(4, game.levelCurrent);
        Lose();
        Game.Run("press Reload");
        Assert.Equal("Game", Scenes.current);
        Assert.Equal(4, game.levelCurrent);
        Assert.Equal(states.PLAY, game.state);
    }
}
