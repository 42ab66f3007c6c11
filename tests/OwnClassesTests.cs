// Rules held by the game's own helper classes that the behaviours and effects rest on.
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class OwnClassesTests
{
    [Fact]
    public void FloorAngleIsTheSignedShortestYawThatFacesTheTarget()
    {
        // The shortest way from 10 to 350 degrees is -20, not +340.
        Assert.Equal(-20f, Utils.FloorAngle(Quaternion.Euler(0, 10, 0), Quaternion.Euler(0, 350, 0)), 3);
        Assert.Equal(20f, Utils.FloorAngle(Quaternion.Euler(0, 350, 0), Quaternion.Euler(0, 10, 0)), 3);
        // A half turn comes out as +180.
        Assert.Equal(180f, Utils.FloorAngle(Quaternion.identity, Quaternion.Euler(0, 180, 0)), 3);
        var t = new GameObject("Walker").transform;
        t.rotation = Quaternion.Euler(0, 300, 0);
        Quaternion to = Quaternion.Euler(10, 40, 0);
        t.Rotate(0, Utils.FloorAngle(t.rotation, to), 0);
        // The target's 10 degree pitch is ignored; only its yaw counts, so turning by the result
        // takes the walker from 300 to 40 degrees.
        Assert.Equal(40f, t.eulerAngles.y, 2);
        // The height is dropped, so the 9 m drop does not count and only the 3-by-4 horizontal
        // offset gives 5.
        Assert.Equal(5f, Utils.FloorDistance(new Vector3(0, 7, 0), new Vector3(3, -2, 4)), 4);
    }

    [Fact]
    public void FaderRampsOnGameTimeFromWhereItStands()
    {
        using var run = new GameRun();
        var fader = new Utility.Fader(0f, Utility.Fader.Directions.up, 1f);
        Engine.Run(0.5f);
        // No fade has been started, so the value stays where it was set.
        Assert.Equal(0f, fader.GetValue());
        fader.Reset(0.5f);
        fader.StartFadeUp(1);
        Engine.Run(0.3f);
        Assert.Equal(0.6f, fader.GetValue(), 2);
        Assert.Equal(0.65f, fader.GetCosValue(), 2);
        Engine.Run(1f);
        Assert.Equal(1f, fader.GetValue());
        fader.Reset(1f);
        fader.StartFadeDown(1);
        Engine.Run(0.3f);
        Assert.Equal(0.7f, fader.GetValue(), 2);
        Time.timeScale = 0f;
        Engine.Run(1f);
        // With timeScale at 0 the value stays put, so the fader runs on scaled game time.
        Assert.Equal(0.7f, fader.GetValue(), 2);
    }
}
