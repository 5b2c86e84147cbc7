// Job 29, touch swipes: Swipe reads the mouse through Keys each frame, picks the swipe's direction
// and type, and keeps the objects under the press point; TouchpadInput runs it from the frame loop.
using UnityEngine;
using Xunit;

public class Job29SwipeTests : GameTest
{
    private static void Drag(KeyCode button, Vector3 from, Vector3 to)
    {
        Input.SetMousePosition(from);
        Input.Press(button);
        PlayerLoop.Frame();
        Input.SetMousePosition(to);
        PlayerLoop.Frame();
        Input.Release(button);
        PlayerLoop.Frame();
    }

    [Fact]
    public void A_drag_gives_the_swipe_direction_its_button_type_and_the_object_under_the_press()
    {
        Keys.active = true;
        Keys.paused = false;
        Level.dialogPaused = false;
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        var box = new GameObject("Crate");
        box.AddComponent<BoxCollider>();
        new GameObject("Touchpad").AddComponent<TouchpadInput>();
        Swipe.Clear();
        Swipe.active = true;
        try
        {
            Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Drag(KeyCode.Mouse0, centre, centre + new Vector3(120, 30, 0));
            Assert.True(Swipe.drawnOne);
            Assert.False(Swipe.drawing);
            Assert.Equal(SwipeDir.right, Swipe.swipeDirection);
            Assert.Equal((int)SwipeType.basic, Swipe.GetSwipeType());
            Assert.Equal((int)SwipeType.basic, Swipe.upTypeMask);
            Assert.Equal(new[] { box.GetComponent<BoxCollider>() }, Swipe.GetHitsByType<BoxCollider>());

            Drag(KeyCode.Mouse1, new Vector3(10, 10, 0), new Vector3(20, 90, 0));
            Assert.Equal(SwipeDir.up, Swipe.swipeDirection);
            Assert.Equal((int)SwipeType.taunt, Swipe.GetSwipeType());
            Assert.Single(Swipe.hits);              // missed the crate; hits keep until Clear

            Swipe.Clear();
            Assert.Equal(SwipeDir.none, Swipe.swipeDirection);
            Assert.Empty(Swipe.hits);
            // Directions by dot product with the unit axes: past 0.51 counts, and the first axis
            // checked wins on a diagonal.
            Assert.Equal(SwipeDir.right, Swipe.GetSwipeDir(new Vector3(0.7f, 0.7f, 0)));
            Assert.Equal(SwipeDir.down, Swipe.GetSwipeDir(new Vector3(0.2f, -0.6f, 0)));
            Assert.Equal(SwipeDir.none, Swipe.GetSwipeDir(new Vector3(0.5f, 0.5f, 0)));
        }
        finally
        {
            Swipe.active = false;
            Swipe.Clear();
        }
        Assert.Empty(PlayerLoop.Errors);
    }
}
