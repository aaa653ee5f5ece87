/*
 * Checks how a level is set up and how one cut divides the field, measuring the field's area
 * through Game.FieldArea and counting balls, stars and the HUD texts that follow.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests
{
    static Draw2D Field()
    {
        return Object.FindObjectOfType<Draw2D>();
    }

    [Fact]
    public void LevelStartsWithItsFieldStarsBallsTargetHudAndColour()
    {
        Game.PlayLevel(14);
        Assert.Equal(40, Game.FieldArea());
        Assert.Equal(4, Field().vertices.Count);
        Assert.Equal(3, Game.Stars().Length);
        var ball = Object.FindObjectsOfType<Ball>().Single();
        // Level 14 gives speed (150 + 14 * 20) * 0.02 = 8.6, checked to three decimals; the Level
        // text shows the index plus one.
        Assert.Equal((150 + 14 * 20) * Time.fixedDeltaTime, ball.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        Assert.Equal("82%", Game.Text("Progress"));
        Assert.Equal("15", Game.Text("Level"));
        Assert.Equal(new Color(1f, 0.8f, 0.2f), Field().GetComponent<MeshRenderer>().material.GetColor("_Color"));

        // A ball more every 15 levels, and speed and target start again.
        Game.PlayLevel(15);
        // Level 15 gives 150 * 0.02 = 3 for each of its two balls.
        Assert.All(Object.FindObjectsOfType<Ball>(), b => Assert.Equal(150 * Time.fixedDeltaTime, b.GetComponent<Rigidbody2D>().velocity.magnitude, 3));
        Assert.Equal(2, Object.FindObjectsOfType<Ball>().Length);
        Assert.Equal("40%", Game.Text("Progress"));
        Assert.Equal(new Color(0.2f, 0.6f, 1f), Field().GetComponent<MeshRenderer>().material.GetColor("_Color"));
    }

    [Fact]
    public void SliceKeepsTheBallsPieceAndCollectsTheStarsCutOff()
    {
        Game.PlayLevel(1);
        var ball = Game.PlaceBalls(-1.8f, -3f).Single();
        var stars = Game.Stars();
        // The cut at y = 1 leaves the first star above it and the second on it; the third, at y =
        // -2, stays below with the ball at (-1.8, -3).
        stars[0].transform.position = new Vector3(1.5f, 2.5f);
        stars[1].transform.position = new Vector3(-1.5f, 1f);
        stars[2].transform.position = new Vector3(1.5f, -2f);

        Game.Slice(0.5f, 1f, 1, 0, -1, 0);
        Game.Run("wait 0.6");
        Assert.Equal(25, Game.FieldArea());
        Assert.True(ball.gameObject.activeSelf);
        Assert.Equal(new[] { false, false, true }, stars.Select(s => s.activeSelf));
        Assert.Equal(2, GameplayController.instance.coinsCollected);
        Assert.Equal("38%", Game.Text("AreaSliced"));
        Assert.Equal("6%", Game.Text("Progress"));
        Assert.Equal(states.PLAY, GameplayController.instance.state);

        Game.Run("wait 1");
        Assert.False(Game.IsShown("AreaSliced"));
    }

    [Theory]
    // An L cut with the ball in the corner keeps the corner.
    [InlineData(1, 1, 0, 0, 1, 2f, 3f, 0f, 0f, 6f, 1)]
    // No balls: the larger piece stays.
    [InlineData(0, 1, 0, 0, 1, 0f, 0f, 0f, 0f, 34f, 0)]
    // Balls on both sides: the side with more stays and the other ball goes off.
    [InlineData(30, 0, 1, 0, -1, -2f, -3f, 2f, 3f, 16f, 2)]
    public void SliceKeepsThePieceWithMoreBallsOrTheLarger(int level, float x1, float y1, float x2, float y2, float ax, float ay, float bx, float by, float area, int ballsLeft)
    {
        Game.PlayLevel(level);
        // Stars are turned off so none is collected.
        foreach (var star in Game.Stars()) star.SetActive(false);
        // Level 30 has three balls by the rule of one more every 15 levels, so only it uses the
        // third point (2.2, -3.5); level 1 has one ball and the tutorial level 0 none.
        Game.PlaceBalls(ax, ay, bx, by, 2.2f, -3.5f);
        Game.Slice(0.5f, 1f, x1, y1, x2, y2);
        Game.Run("wait 1");
        Assert.Equal(area, Game.FieldArea());
        Assert.Equal(ballsLeft, Object.FindObjectsOfType<Ball>().Length);
    }
}
