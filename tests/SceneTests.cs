using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SceneTests : GameTest
{
    [Fact]
    public void ScreenshotKeysWriteNumberedPicturesToTheDesktop()
    {
        // HOME and XDG_CONFIG_HOME are pointed at Saves so that a desktop folder found from them
        // lies inside Saves; the finally block puts the old values back.
        string home = Environment.GetEnvironmentVariable("HOME"), config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("HOME", Saves);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Saves);
        try
        {
            Start();
            string desktop = Directory.CreateDirectory(Path.Combine(Saves, "Desktop")).FullName;
            // P writes a screen-sized picture, O one four times as large, numbered 0 and 1 in that
            // order.
            Run("key P", "key O");

            string[] pictures = Directory.GetFiles(desktop);
            Array.Sort(pictures);
            // The last five characters of each path are the file name, e.g. "0.png".
            Assert.Equal(new[] { "0.png", "1.png" }, Array.ConvertAll(pictures, p => p.Substring(p.Length - 5)));
            Texture2D withUI = new WWW("file://" + pictures[0]).texture;
            Texture2D large = new WWW("file://" + pictures[1]).texture;
            Assert.Equal(new[] { Screen.width, Screen.height }, new[] { withUI.width, withUI.height });
            Assert.Equal(new[] { Screen.width * 4, Screen.height * 4 }, new[] { large.width, large.height });
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }
    }

    [Fact]
    public void TheTickRisesInPitchWhileDraggingAndResetsOnRelease()
    {
        Start();
        // Reads the private audioSources field by reflection to get at the tick sound's source.
        var sources = (Dictionary<AudioManager.SoundType, AudioSource>)typeof(AudioManager)
            .GetField("audioSources", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene.AudioManager);
        AudioSource tick = sources[AudioManager.SoundType.Tick];
        Transform level = Scene.Level.transform;
        // Maps a point above the level's cell at x 5 and the given z to screen coordinates, for
        // the mouse.
        Func<float, Vector3> at = z => Camera.main.WorldToScreenPoint(level.TransformPoint(new Vector3(5, 0.1f, z)));

        Run("drag 11 2 5 5", "wait 1");
        Input.SetMouse(true, at(5));
        Engine.Run(0.1f);
        // Moves in 17 steps from z 5 to z 1, one frame each, while the button stays held; the
        // pitch is expected to end at 3.
        for (float z = 5; z >= 1; z -= 0.25f)
        {
            Input.SetMouse(true, at(z));
            Engine.Frame();
        }
        Assert.Equal(3f, tick.pitch);
        Input.SetMouse(false, at(1));
        Engine.Run(0.1f);
        Assert.Equal(1f, tick.pitch);
    }

    [Fact]
    public void ALevelHiddenInAPictureComesBackFromThePngFile()
    {
        string level = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz[aaAaa!zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
        // An 80 by 53 picture carries the level; a 4 by 4 one makes Decode throw
        // ArgumentException.
        var picture = new Texture2D(80, 53, TextureFormat.RGB24, false);
        string file = Path.Combine(Data, "level.png");
        File.WriteAllBytes(file, Steganography.Encode(picture, level).EncodeToPNG());

        Assert.Equal(level, Steganography.Decode(new WWW("file://" + file).texture));
        Assert.Throws<ArgumentException>(() => Steganography.Decode(new Texture2D(4, 4)));
    }

    [Fact]
    public void TheProfilerPrintsTheTimeBetweenMarks()
    {
        Profiler.Start();
        Engine.Run(0.5f);
        Profiler.Set('a');
        Profiler.Print();

        // The printed line starts with the time from the start mark "$" to 'a' and ends with the
        // total.
        Assert.StartsWith("$ -> a: 0.5", Log[Log.Count - 1]);
        Assert.EndsWith("Total: 0.5", Log[Log.Count - 1]);
    }

    /// <summary>
    /// Looks only at direct children and returns the first one that has a T.
    /// </summary>
    static Transform Child<T>(Transform parent)
    {
        foreach (Transform child in parent)
            if (child.GetComponent<T>() != null) return child;
        return null;
    }

    [Fact]
    public void ShadowsFollowTheBallAndTheCanvasStaysPut()
    {
        Start();
        Transform canvas = GameObject.Find("Container/Canvas").transform;
        Vector3 canvasPosition = canvas.position;
        // The canvas's parent is moved 3 along x, yet after the run the canvas must be back at its
        // old world position.
        canvas.parent.position += new Vector3(3, 0, 0);
        Run("drag 11 2 5 5", "key Space", "wait 1.5");

        Transform ball = Child<Ball>(Scene.Level.transform);
        Transform shadow = Child<QuadShadow>(ball);
        Transform projector = Child<ProjectorShadow>(ball);
        Assert.Equal(new Vector3(ball.position.x, QuadShadow.ShadowHeight, ball.position.z), shadow.position);
        Assert.Equal(ball.position + Vector3.up, projector.position);
        // The projector is pitched 90 degrees about x, compared to three decimal places.
        Assert.Equal(90f, projector.rotation.eulerAngles.x, 3);
        Assert.Equal(canvasPosition, canvas.position);
    }
}
