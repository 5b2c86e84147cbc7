// Job 1, the start: the splash object as Program.Main builds it, run by the frame loop.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Job01StartTests : GameTest
{
    [Fact]
    public void Splash_fades_its_logo_in_and_out_then_loads_the_main_menu()
    {
        Program.BuildSplash();
        SplashScreen splash = UnityEngine.Object.FindObjectOfType<SplashScreen>();
        GUITexture logo = splash.logoSplash;
        string loaded = null;
        SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;

        PlayerLoop.Frame();
        Assert.Equal(0f, logo.color.a);
        Assert.False(Cursor.visible);

        float peak = 0f;
        bool done = PlayerLoop.RunUntil(() =>
        {
            peak = Mathf.Max(peak, logo.color.a);
            return loaded != null;
        }, 600);

        Assert.True(done);
        Assert.Equal("newMainMenu", loaded);
        Assert.Equal("newMainMenu", SceneManager.GetActiveScene().name);
        Assert.InRange(peak, 0.45f, 0.5f);       // fades in to half opacity
        Assert.InRange(logo.color.a, 0f, 0.05f);  // and out again before the load
        Assert.InRange(Time.time, 2.4f, 2.7f);    // 0.5s wait + three thirds of 2s
        Assert.False(splash);                     // the splash scene's object is gone
        Assert.Empty(PlayerLoop.Errors);
    }
}
