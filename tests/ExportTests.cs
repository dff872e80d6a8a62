using System;
using System.Diagnostics;
using System.IO;
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using Xunit;

/// <summary>The export's capture: the output module's capture component records the frames of the timeline into a video file.</summary>
public class ExportTests : EngineTest
{
    /// <summary>The capture component as the output module sets it up: the render cameras, then the export page's size and rate.</summary>
    static VisionVideoCapturePro Capture(int width, int height, CaptureBase.FrameRate rate)
    {
        var capture = new GameObject("[Video Capture Pro]").AddComponent<VisionVideoCapturePro>();
        capture.SetCameras(new RendererCamera { camera = new GameObject("Main").AddComponent<Camera>(), Name = "Main" },
            new RendererCamera { camera = new GameObject("Main2D").AddComponent<Camera>(), DeepIndex = 1, Name = "Main2D" });
        capture._renderAntiAliasing = 8;
        capture._renderSize = new Vector2(width, height);
        capture._frameRate = rate;
        return capture;
    }

    static string Probe(string file)
    {
        var info = new ProcessStartInfo("ffprobe", $"-v error -show_entries stream=width,height,r_frame_rate,nb_frames:format=duration -of compact=p=0 \"{file}\"")
        { UseShellExecute = false, RedirectStandardOutput = true };
        using (var p = Process.Start(info)) return p.StandardOutput.ReadToEnd().Replace("\n", "|");
    }

    [Fact]
    public void ASecondCapturedAtTheExportRateIsAVideoOfThatSizeRateAndLength()
    {
        var capture = Capture(800, 450, CaptureBase.FrameRate.TwentyFive);
        Time.captureFramerate = 25;
        try
        {
            Assert.True(capture.StartCapture());
            // A second of frames at the capture rate: each frame's end sends one frame.
            PlayerLoop.RunFrames(25);
            capture.StopCapture();
        }
        finally { Time.captureFramerate = 0; }

        Assert.Equal("width=800|height=450|r_frame_rate=25/1|nb_frames=25|duration=1.000000|", Probe(capture.LastFilePath));
        File.Delete(capture.LastFilePath);
    }

    [Fact]
    public void ACancelledCaptureStopsAndLeavesNoFile()
    {
        var capture = Capture(320, 180, CaptureBase.FrameRate.Fifteen);
        Assert.True(capture.StartCapture());
        PlayerLoop.RunFrames(5);
        capture.CancelCapture();

        Assert.False(capture.IsCapturing());
        Assert.True(capture.CheckCaptureState(out _));
        Assert.False(File.Exists(capture.LastFilePath));
    }
}
