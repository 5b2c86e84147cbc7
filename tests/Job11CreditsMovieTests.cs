// Job 11, credits and movie screens: the credits roll on the menu's credit camera, and a cut
// scene that plays its movie and then loads the next scene.
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class Job11CreditsMovieTests : GameTest
{
    // With fade, lines fade in below the stop height and out past it.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Credits_roll_up_one_by_one_then_show_the_end_and_reset_when_left(bool fade)
    {
        // Titles are localization terms: in English, Menu/Select reads Select and Menu/Buy reads
        // Buy.
        LocalizationManager.CurrentLanguage = "English";
        CreditsScreen credits = BuildCredits();
        credits.fade = fade;
        // Leaving the credits is modeled by turning this camera off.
        Camera cam = credits.GetComponentInChildren<Camera>();
        PlayerLoop.Frame();
        Assert.False(credits.fortesterone.activeSelf);

        PlayerLoop.RunFor(1.05f);                                   // the first line after the delay
        TextMeshPro title = Line("Select");
        Assert.NotNull(title);                                      // a title is localized
        // startHeight is at the origin, and lines rise at speed 2.
        Assert.InRange(title.transform.position.y, 0f, 0.5f);       // from startHeight, going up
        Assert.True(PlayerLoop.RunUntil(() => Line("Jane Doe") != null, 200));
        Assert.InRange(Time.time, 2f, 2.1f);                        // the delay after a title
        Assert.True(PlayerLoop.RunUntil(() => Line("John Roe") != null, 200));
        Assert.InRange(Time.time, 2.6f, 2.7f);                      // 0.4 s sooner after a plain line
        Assert.True(PlayerLoop.RunUntil(() => Line("Buy") != null, 200));
        Assert.InRange(Time.time, 3.8f, 3.9f);                      // and 0.6 s more before a title

        Assert.True(PlayerLoop.RunUntil(() => credits.fortesterone.activeSelf, 600));
        // stopHeight is at 4, and lines that pass it are removed.
        Assert.Null(Line("John Roe"));                              // gone past stopHeight

        cam.enabled = false;                                        // leaving the credits resets them
        PlayerLoop.Frame();
        Assert.False(credits.fortesterone.activeSelf);
        cam.enabled = true;
        // After the reset the roll starts over with the same one second delay.
        PlayerLoop.RunFor(1.1f);
        Assert.NotNull(Line("Select"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void The_movie_plays_with_its_music_then_loads_the_next_scene()
    {
        SceneManager.RegisterScene(3, "newMainMenu", null);
        MoviePlayer movie = BuildMovie();
        PlayerLoop.Frame();
        Assert.True(movie.movieFile.isPlaying);
        Assert.Same(movie.movieFile, movie.GetComponent<Renderer>().material.mainTexture);
        // Some AudioSource is playing the movie's music clip.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == movie.music && s.isPlaying);
        // The cursor is hidden while the movie plays.
        Assert.False(Cursor.visible);

        PlayerLoop.RunFor(3.5f);
        Assert.InRange(movie.skipText.color.a, 0.2f, 0.3f);        // the skip prompt fades in after 3 s
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 400));
        Assert.InRange(Time.time, 6f, 6.1f);                        // movieLength
        Assert.Empty(PlayerLoop.Errors);
    }

    // Any key skips, but only after the first three seconds.
    [Fact]
    public void A_key_skips_the_movie_only_after_three_seconds()
    {
        SceneManager.RegisterScene(3, "newMainMenu", null);
        BuildMovie();
        PlayerLoop.Run(2);
        // A press in the first frames is not kept for later: three seconds on, the scene is still
        // the movie's.
        Input.Press(KeyCode.Space);
        PlayerLoop.Run(2);
        Input.Release(KeyCode.Space);
        PlayerLoop.RunFor(3f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Input.Press(KeyCode.Space);
        PlayerLoop.Run(2);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        // The second press, just past three seconds, skips at once.
        Assert.InRange(Time.time, 3f, 3.3f);
        Assert.Empty(PlayerLoop.Errors);
    }

    // Subtitles show only for languages other than English, each for three seconds.
    [Theory]
    [InlineData("English", false)]
    [InlineData("French", true)]
    public void Subtitles_show_in_other_languages_for_three_seconds(string language, bool shown)
    {
        LocalizationManager.CurrentLanguage = language;
        // The language is global, so the finally sets it back to English for the tests that
        // follow.
        try
        {
            MoviePlayer movie = BuildMovie();
            PlayerLoop.RunFor(1.1f);
            Assert.Equal(shown, movie.dialog.gameObject.activeSelf);
            PlayerLoop.RunFor(2.8f);
            Assert.Equal(shown, movie.dialog.gameObject.activeSelf);
            // The subtitle shows from 1 s for three seconds, so it is gone by 4.2 s.
            PlayerLoop.RunFor(0.3f);
            Assert.False(movie.dialog.gameObject.activeSelf);
            Assert.Empty(PlayerLoop.Errors);
        }
        finally { LocalizationManager.CurrentLanguage = "English"; }
    }

    private static TextMeshPro Line(string text)
    {
        foreach (TextMeshPro t in Object.FindObjectsOfType<TextMeshPro>())
            if (t.text == text && t.gameObject.name.EndsWith("(Clone)")) return t;
        return null;
    }

    private static GameObject TextPrefab(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<TextMeshPro>();
        // Prefabs are parked far below the roll.
        go.transform.position = new Vector3(0, -100, 0);
        return go;
    }

    private static CreditsScreen BuildCredits()
    {
        var root = new GameObject("Credits");
        var camGo = new GameObject("Credit Camera");
        camGo.transform.parent = root.transform;
        camGo.AddComponent<Camera>();
        CreditsScreen credits = root.AddComponent<CreditsScreen>();
        credits.delay = 1f;
        credits.speed = 2f;
        credits.fade = false;
        credits.textMeshPrefab = TextPrefab("Line");
        credits.titleMeshPrefab = TextPrefab("Title");
        credits.startHeight = new GameObject("Start").transform;
        credits.stopHeight = new GameObject("Stop").transform;
        // Lines are removed once they pass y = 4.
        credits.stopHeight.position = new Vector3(0, 4, 0);
        credits.fortesterone = new GameObject("TheEnd");
        credits.credits = new[]
        {
            new CreditsScreen.fontFormat { name = "Menu/Select", isTitle = true },
            new CreditsScreen.fontFormat { name = "Jane Doe" },
            new CreditsScreen.fontFormat { name = "John Roe" },
            new CreditsScreen.fontFormat { name = "Menu/Buy", isTitle = true },
        };
        return credits;
    }

    // The cut scene: build index 2, a movie quad with its subtitles and skip prompt.
    private static MoviePlayer BuildMovie()
    {
        // The movie's own scene is index 2. The tests register newMainMenu at 3.
        SceneManager.RegisterScene(2, "Intro", null);
        SceneManager.LoadScene(2);
        PlayerLoop.Frame();
        var go = new GameObject("Movie");
        go.AddComponent<MeshRenderer>();
        MoviePlayer movie = go.AddComponent<MoviePlayer>();
        // The texture's duration matches movieLength: 6 s, when the next scene loads.
        movie.movieFile = new MovieTexture { duration = 6f };
        movie.movieLength = 6f;
        movie.loadLevelName = "newMainMenu";
        // 44100 samples a second for six seconds makes a mono clip as long as the movie.
        movie.music = AudioClip.Create("intro", 44100 * 6, 1, 44100, false);
        movie.skipText = new GameObject("Skip").AddComponent<TextMeshPro>();
        movie.dialog = new GameObject("Subtitle").AddComponent<TextMeshPro>();
        // One subtitle, starting 1 s into the movie.
        movie.cutSceneDialogs = new[] { new MoviePlayer.CutSceneDialog { dialog = "Intro01", time = 1f } };
        return movie;
    }
}
