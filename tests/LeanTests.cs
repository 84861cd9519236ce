/*
 * Runs a LeanScene with scripted touches ("down", "move" and "up" with a finger id and screen
 * pixels, plus "wait" in seconds) and checks each Lean component in turn. These are finger-down
 * reports filtered over the GUI, camera panning against the drag and its easing, pinch zoom with
 * smoothing, swipe force on a body, and an object destroyed after a delay.
 */
using UnityEngine;
using Xunit;

public class LeanTests
{
    [Fact]
    public void LeanFingerDownPassesEachFingerDownOnExceptOverTheGui()
    {
        var scene = new LeanScene();
        Assert.Contains("finger 1 down at (540.00, 960.00)", scene.Execute("down 1 540 960"));
        // A touch at y 100 lands over GUI in this scene, so it is not reported until
        // IgnoreIfOverGui is turned off.
        Assert.DoesNotContain("finger 2", scene.Execute("down 2 540 100"));
        scene.fingerDown.IgnoreIfOverGui = false;
        Assert.Contains("finger 3 down", scene.Execute("down 3 540 100"));
    }

    [Fact]
    public void LeanCameraMovePansTheCameraAgainstTheDrag()
    {
        var scene = new LeanScene();
        scene.Execute("down 1 540 960");
        scene.Execute("move 1 648 960");
        scene.Execute("up 1");
        scene.Execute("wait 2");

        // 108 pixels of drag to the right leave the camera at -0.5625 once settled, which is 192
        // pixels per world unit, in the opposite direction.
        Assert.Equal(-0.5625f, scene.camera.transform.position.x, 0.001f);
        Assert.Equal(0f, scene.camera.transform.position.y, 3);
    }

    [Fact]
    public void LeanCameraMoveSmoothEasesToAStop()
    {
        var scene = new LeanScene();
        scene.Execute("down 1 540 960");
        scene.Execute("move 1 648 960");
        float moved = scene.camera.transform.position.x;
        scene.Execute("up 1");
        scene.Execute("wait 0.2");
        float later = scene.camera.transform.position.x;

        // Right after the move the camera has gone less than 0.2 units, and 0.2 seconds after
        // release it is further along but short of the settled -0.5625.
        Assert.True(moved > -0.2f && later < moved && later > -0.5625f);
    }

    [Fact]
    public void LeanCameraZoomSmoothEasesTheZoomOfAPinch()
    {
        var scene = new LeanScene();
        scene.Execute("down 1 440 960");
        scene.Execute("down 2 640 960");
        scene.Execute("move 1 340 960");
        scene.Execute("move 2 740 960");
        // Finger spacing doubles from 200 to 400 pixels; Zoom reads 2.5 at once, while
        // orthographicSize still lags above 3 and reaches 2.5 after two seconds.
        Assert.Equal(2.5f, scene.zoom.Zoom, 3);
        Assert.True(scene.camera.orthographicSize > 3f);

        scene.Execute("wait 2");
        Assert.Equal(2.5f, scene.camera.orthographicSize, 2);
    }

    [Fact]
    public void LeanAddForcePushesTheSwipedBodyHarderForALongerSwipe()
    {
        var scene = new LeanScene();
        scene.Execute("down 1 540 1536");
        scene.Execute("move 1 540 1836");
        // No velocity while the finger moves: the force is applied on release.
        Assert.Equal(Vector2.zero, scene.body.velocity);
        scene.Execute("up 1");
        // Force follows swipe length: 300 pixels up give 2.5, and 600 pixels down over two moves
        // give -5.
        Assert.Equal(2.5f, scene.body.velocity.y, 3);
        Assert.Equal(0f, scene.body.velocity.x, 3);

        scene = new LeanScene();
        scene.Execute("down 1 540 1536");
        scene.Execute("move 1 540 1236");
        scene.Execute("move 1 540 936");
        scene.Execute("up 1");
        Assert.Equal(-5f, scene.body.velocity.y, 3);
    }

    [Fact]
    public void LeanDestroyRemovesItsObjectAfterItsSeconds()
    {
        var scene = new LeanScene();
        // The object must be gone somewhere between 2.9 and 3.1 seconds after the scene starts.
        Assert.Contains("timed object there", scene.Execute("wait 2.9"));
        Assert.Contains("timed object gone", scene.Execute("wait 0.2"));
    }
}
