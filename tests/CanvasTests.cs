using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeldaRel;
using PeldaRel.Datas;
using PeldaRel.UI;
using PeldaRel.UI.ColorUI;
using PeldaRel.Timelines;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using InputField = UnityEngine.UI.InputField;
using Button = UnityEngine.UI.Button;
using Xunit;
using static FolderPrefab;

/// <summary>
/// The canvas area's jobs that run without the editor page: the colour pop-ups as the overlay opens them, the HDR picker,
/// the recent colours, text styles and fonts, the whiteboard's stages and the PowerPoint import's sign-in check.
/// </summary>
public class CanvasTests : EngineTest, IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "canvas-tests-" + Guid.NewGuid().ToString("N"));
    readonly PeldaRelProgram oldProgram = AM3D.program;
    readonly string oldRoot = Storage.DocumentRoot;
    readonly string oldDirectory = Environment.CurrentDirectory;

    public CanvasTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "Managed"));
        var handler = CoroutineProcessor.exceptionHandler;
        AM3D.program = new PeldaRelProgram();
        CoroutineProcessor.exceptionHandler = handler;
        Storage.DocumentRoot = dir;
        Environment.CurrentDirectory = dir;
        // as the program's start does
        AM3D.program.App.Setting.AddFromFolder<QualaDex.Serializable.ColorProfile>("Settings");
        ResMgr.Init();
        ShaderProperty.Touch();
        FFmpegWrapper.VisionMetaExtension.Touch();
        PeldaRel.BuildBoard.BuildBoardUtil.Touch();
    }

    void IDisposable.Dispose()
    {
        Dispose();
        Environment.CurrentDirectory = oldDirectory;
        AM3D.program = oldProgram;
        Storage.DocumentRoot = oldRoot;
        Directory.Delete(dir, true);
    }

    static void Press(Interactable target) => target.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));

    static GlobalCanvas Overlay()
    {
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null, 20));
        return GlobalCanvas.Singleton;
    }

    [Fact]
    public void TheRgbaPopUpAppliesARecommendedColourAndKeepsTypedColoursAsRecent()
    {
        var overlay = Overlay();
        var button = new GameObject("colour button", typeof(RectTransform)).GetComponent<RectTransform>();
        var panel = overlay.OpenARGBPopPanel(button);
        var drawn = new List<Color>();
        panel.onDrawColor = drawn.Add;
        Assert.True(PlayerLoop.RunUntil(() => overlay.IsARGBPanelRunning));
        var picker = panel.pnl.content.GetComponentInChildren<RGBAColorPickerController>();
        var lists = picker.GetComponentsInChildren<TitleColorsSelector>();

        // the recommended swatches are drawn; pressing one recolours what the panel was opened for
        PlayerLoop.RunFrames(2);
        var recommended = lists[0].GetComponentsInChildren<ColorButton>();
        Assert.Equal(22, recommended.Length);
        Press(recommended[5]);
        PlayerLoop.RunFrames(1);
        Assert.Equal(new Color(0x21 / 255f, 0x96 / 255f, 0xF3 / 255f), drawn.Last());
        Assert.Empty(lists[1].GetColors());

        // a typed hex is applied with the alpha kept, and joins the recent colours, newest first
        var hex = picker.GetComponentInChildren<PeldaRel.UI.Setting.SettingColorInputBox>().GetComponentInChildren<InputField>();
        hex.text = "00ff00";
        hex.onEndEdit.Invoke(hex.text);
        hex.text = "#F0";
        hex.onEndEdit.Invoke(hex.text);
        PlayerLoop.RunFrames(1);
        Assert.Equal("F00000", hex.text);
        Assert.Equal(new Color(0xF0 / 255f, 0, 0), drawn.Last());
        Assert.Equal(new[] { new Color(0xF0 / 255f, 0, 0), Color.green }, lists[1].GetColors());

        overlay.CloseARGBPopPanel();
        Assert.False(overlay.IsARGBPanelRunning);
    }

    [Fact]
    public void TheHsvPopUpMixesItsChannelsAndIntensityStepsIntoAnHdrColour()
    {
        var overlay = Overlay();
        var panel = overlay.OpenHVSPopPanel(new GameObject("colour button", typeof(RectTransform)).GetComponent<RectTransform>());
        // built once as the editor's overlay builds it, then given the colour of what it was opened for
        Assert.True(PlayerLoop.RunUntil(() => overlay.IsHVSPanelRunning));
        PlayerLoop.RunFrames(2);
        panel.SetColor(Color.red);
        var drawn = new List<Color>();
        panel.onDrawColor = drawn.Add;
        var picker = panel.Element.GetComponentInChildren<HVSColorPickerController>();
        Assert.Equal(Color.red, picker.RGBColor);

        // the green channel's slider turns red into yellow; each press of a step button adds its intensity
        var green = picker.GetComponentsInChildren<TextColorSliderInput>()[1];
        green.GetComponentInChildren<Slider>().value = 1;
        PlayerLoop.RunFrames(1);
        Assert.Equal(new Color(1, 1, 0), drawn.Last());
        var steps = picker.GetComponentsInChildren<SubColorButton>();
        Press(steps[4]);
        Press(steps[3]);
        PlayerLoop.RunFrames(1);
        Assert.Equal(ColorTool.HDR(new Color(1, 1, 0), 3), drawn.Last());
        Assert.Equal(new Color(1, 1, 0, 3), picker.HDRColor);
        // the steps stop at +10
        for (int i = 0; i < 5; i++) Press(steps[4]);
        PlayerLoop.RunFrames(1);
        Assert.Equal(10, picker.HDRColor.a);
    }

    [Fact]
    public void AHexThatIsNoColourIsRefusedAndTheColourStays()
    {
        var picker = ColorPickerTests.CreatePicker(out _, out var hex);
        PlayerLoop.RunFrames(1);
        var colour = new Color(1, 0.5f, 0, 1);
        picker.SetOn(colour);
        hex.text = "blue";
        Assert.Equal("#BE", hex.text);
        hex.text = "xyz";
        Assert.Equal("#", hex.text);
        hex.onEndEdit.Invoke(hex.text);
        PlayerLoop.RunFrames(1);
        var kept = picker.GetColor(true);
        Assert.Equal(colour.r, kept.r, 3);
        Assert.Equal(colour.g, kept.g, 3);
        Assert.Equal(colour.b, kept.b, 3);
    }

    static T Under<T>(Component parent, string name) where T : Component => Child<T>(parent.transform, name);

    static ColorPickerHDRSlider Channel(Component parent, string name)
    {
        var slider = Under<Slider>(parent, name);
        slider.maxValue = 255;
        slider.gameObject.AddComponent<UnityEngine.UI.Image>();
        Under<InputField>(slider, "value");
        return slider.gameObject.AddComponent<ColorPickerHDRSlider>();
    }

    /// <summary>The HDR picker as the editor's scene holds it: a close button, then the moved body with its controls.</summary>
    static ColorPickerHDR CreateHdrPicker(Canvas canvas)
    {
        var root = new GameObject("ColorPickerHDR", typeof(RectTransform));
        root.transform.SetParent(canvas.transform);
        var close = Under<Button>(canvas, "close");
        close.transform.SetParent(root.transform);
        var body = Under<CanvasGroup>(root.transform, "body").GetComponent<RectTransform>();
        body.sizeDelta = new Vector2(300, 400);
        var square = Under<UnityEngine.UI.Image>(body, "sv");
        square.rectTransform.sizeDelta = new Vector2(200, 200);
        var handle = Under<ColorPickerDragHandle>(square, "handle");
        handle.gameObject.AddComponent<UnityEngine.UI.Image>();
        var ring = Under<ColorPickerHDRHueProvider>(body, "hue");
        Under<UnityEngine.UI.Image>(ring, "knob");
        var intensity = Under<ColorPickerHDRIntensity>(body, "intensity");
        var intensityType = typeof(ColorPickerHDRIntensity);
        Set(intensity, intensityType, "slider", Under<Slider>(intensity, "slider"));
        Set(intensity, intensityType, "valueField", Under<InputField>(intensity, "value"));
        foreach (var step in new[] { "reduce2", "reduce1", "add1", "add2" })
        {
            var button = Under<Button>(intensity, step);
            button.gameObject.AddComponent<UnityEngine.UI.Image>();
            Set(intensity, intensityType, step, button);
        }
        Set(intensity, intensityType, "hdrBase", Under<UnityEngine.UI.Image>(intensity, "base"));
        var picker = root.AddComponent<ColorPickerHDR>();
        var type = typeof(ColorPickerHDR);
        Set(picker, type, "closeButton1", close);
        Set(picker, type, "svGraphic", square);
        Set(picker, type, "R", Channel(body, "R"));
        Set(picker, type, "G", Channel(body, "G"));
        Set(picker, type, "B", Channel(body, "B"));
        Set(picker, type, "svHandle", handle);
        Set(picker, type, "hue", ring);
        Set(picker, type, "intensity", intensity);
        Set(picker, type, "okImage", Under<UnityEngine.UI.Image>(body, "ok"));
        return picker;
    }

    [Fact]
    public void TheHdrPickerWritesItsChannelsAndIntensityIntoTheSwatchThatOpenedIt()
    {
        var canvas = new GameObject("page", typeof(RectTransform)).AddComponent<Canvas>();
        var picker = CreateHdrPicker(canvas);
        var swatch = Under<HDRColorBlock>(canvas, "swatch");
        Set(swatch, typeof(HDRColorBlock), "display", swatch.gameObject.AddComponent<UnityEngine.UI.Image>());
        swatch.HDRBase = new Color(0, 0, 1);
        var changes = new List<Color>();
        swatch.onColorChanged.AddListener(changes.Add);
        PlayerLoop.RunFrames(2);
        Assert.False(picker.gameObject.activeSelf);

        swatch.OnPointerClick(null);
        Assert.True(picker.gameObject.activeSelf);
        PlayerLoop.RunFrames(1);
        var r = picker.GetComponentsInChildren<ColorPickerHDRSlider>()[0];
        r.GetComponent<Slider>().value = 255;
        Assert.Equal(new Color(1, 0, 1), swatch.HDRBase);

        // a step button raises the intensity; the swatch reports its HDR colour once a frame
        var add2 = picker.GetComponentsInChildren<Button>().Single(b => b.name == "add2");
        add2.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.Equal(2f, swatch.Intensity);
        Assert.Equal(VisionHelper.HDR(new Color(1, 0, 1), 2), changes.Last());

        // a drag on the saturation/brightness square keeps the hue and takes the pointer's place
        var square = picker.GetComponentInChildren<ColorPickerDragHandle>();
        square.SetAnchorPosition(new Vector2(100, 200));
        // (the channels hold bytes: half saturation gives 127)
        Assert.Equal(new Color(1, 127 / 255f, 1), swatch.HDRBase);
        Assert.Equal(2f, swatch.Intensity);
    }

    /// <summary>The recent colours' row as its prefab holds it: an inactive swatch that the row clones.</summary>
    static ColorBlockHistory RecentColours()
    {
        var root = new GameObject("recent colours", typeof(RectTransform));
        var swatch = Child<ColorBlockItem>(root.transform, "swatch");
        swatch.btn = swatch.gameObject.AddComponent<Button>();
        swatch.btn.targetGraphic = swatch.gameObject.AddComponent<UnityEngine.UI.Image>();
        var history = root.AddComponent<ColorBlockHistory>();
        var dsType = typeof(ColorBlockHistory).GetNestedType("DS", System.Reflection.BindingFlags.NonPublic);
        var ds = Activator.CreateInstance(dsType, true);
        dsType.GetField("prefab").SetValue(ds, swatch);
        Set(history, typeof(ColorBlockHistory), "ds", ds);
        PlayerLoop.RunFrames(1);
        return history;
    }

    static Color[] Shown(ColorBlockHistory history) => history.GetComponentsInChildren<ColorBlockItem>()
        .OrderBy(i => i.transform.GetSiblingIndex()).Select(i => i.btn.image.color).ToArray();

    [Fact]
    public void RecentColoursAreShownNewestFirstAndKeptAcrossARestart()
    {
        var history = RecentColours();
        Assert.Empty(Shown(history));
        history.UseColor(Color.red);
        history.UseColor(Color.green);
        history.UseColor(Color.red);
        Assert.Equal(new[] { Color.green, Color.red }, Shown(history));

        // closing the program writes them beside it; the next start shows them again
        UnityEngine.Object.Destroy(history.gameObject);
        PlayerLoop.RunFrames(1);
        Assert.True(File.Exists(Path.Combine(dir, "Managed", "ColorUsage.dat")));
        Assert.Equal(new[] { Color.green, Color.red }, Shown(RecentColours()));
    }

    const string RedOutlinedStyle = "{\"Shader\":\"TextMeshPro/Distance Field\",\"Fields\":[{\"FieldName\":\"_FaceColor\",\"Type\":3,\"Value\":\"RGBA(1.000, 0.000, 0.000, 1.000)\"},"
        + "{\"FieldName\":\"_OutlineColor\",\"Type\":3,\"Value\":\"RGBA(0.000, 0.000, 1.000, 1.000)\"},{\"FieldName\":\"_OutlineWidth\",\"Type\":1,\"Value\":\"0.2\"}]}";

    [Fact]
    public void ATextTakesItsClipsWordsStyleAndBoxAndSavesItsEditsBackIntoTheClip()
    {
        var clip = new TextClip();
        clip.ExtraData.Text = "你好";
        clip.ExtraData.FontSize = 30;
        clip.ExtraData.FontStyle = (int)(TMPro.FontStyles.Bold | TMPro.FontStyles.Italic);
        clip.ExtraData.Alignment = (int)TMPro.TextAlignmentOptions.Center;
        clip.ExtraData.Style = RedOutlinedStyle;
        clip.data = new VisionGraphicData { Size = new Vector2(240, 80), Position = new Vector2(10, 20) };
        var text = (ExAsset.VisionTextBehaviourTMPro)GraphicSystemManager.CreateText();
        text.SetText(clip);

        var tmp = text.TextComponent;
        Assert.Equal(("你好", 30f, TMPro.FontStyles.Bold | TMPro.FontStyles.Italic, TMPro.TextAlignmentOptions.Center),
            (tmp.text, tmp.fontSize, tmp.fontStyle, tmp.alignment));
        // no font named: the default font, with the clip's style on its material
        Assert.Same(ResMgr.DefaultFont, tmp.font);
        Assert.Equal(Color.red, tmp.fontMaterial.GetColor("_FaceColor"));
        Assert.Equal(0.2f, tmp.fontMaterial.GetFloat("_OutlineWidth"));
        Assert.Equal(new Vector2(240, 80), text.Rect.sizeDelta);
        Assert.Equal(new Vector2(10, 20), text.Rect.anchoredPosition);

        // typed, restyled, moved and resized, then saved: a new text made from the saved clip looks the same
        tmp.text = "新的文字";
        tmp.fontSize = 48;
        tmp.alignment = TMPro.TextAlignmentOptions.Right;
        tmp.fontMaterial.SetColor("_FaceColor", Color.green);
        text.Rect.anchoredPosition = new Vector2(-50, 5);
        text.Rect.sizeDelta = new Vector2(300, 90);
        var saved = VisionHelper.ToObject<TextClip>(VisionHelper.ToJson(text.GetClip()));
        Assert.Equal(("新的文字", 48f, "Right"), (saved.ExtraData.Text, saved.ExtraData.FontSize, saved.ExtraData.AlignmentString));
        var again = (ExAsset.VisionTextBehaviourTMPro)GraphicSystemManager.CreateText();
        again.SetText(saved);
        Assert.Equal(Color.green, again.TextComponent.fontMaterial.GetColor("_FaceColor"));
        Assert.Equal(new Color(0, 0, 1), again.TextComponent.fontMaterial.GetColor("_OutlineColor"));
        Assert.Equal((TMPro.TextAlignmentOptions.Right, TMPro.FontStyles.Bold | TMPro.FontStyles.Italic), (again.TextComponent.alignment, again.TextComponent.fontStyle));
        Assert.Equal((new Vector2(300, 90), new Vector2(-50, 5)), (again.Rect.sizeDelta, again.Rect.anchoredPosition));
    }

    [Fact]
    public void FontsOnThisMachineAreReadyAndAChosenOneIsSetOnTheText()
    {
        var online = Path.Combine(Storage.Download, "Fonts", "Online");
        Directory.CreateDirectory(online);
        File.WriteAllText(Path.Combine(online, "思源黑体.ttf"), "default font");
        File.WriteAllText(Path.Combine(online, "站酷黑.ttf"), "a downloaded font");
        PeldaRel.Common.AssetDatabase.Init();
        var fonts = new PeldaRel.Module.FontModuleCenter();
        var here = new Evravel.AnimizRest.AnimizAssetInfo { name = "站酷黑", url = "http://fonts.test/1.ttf" };
        var away = new Evravel.AnimizRest.AnimizAssetInfo { name = "Arial", url = "http://fonts.test/2.ttf" };
        Assert.Equal(AnimizAssetState.Ready, fonts.TestAssetState(here));
        Assert.Equal(AnimizAssetState.Notdownload, fonts.TestAssetState(away));
        Assert.Equal(AnimizAssetState.Unknow, fonts.TestAssetState(null));

        // the chosen font goes to the text as the text's properties hand it on, and the text is drawn with that file
        var info = fonts.GetFontInfo(here, true);
        Assert.Equal(Path.Combine(online, "站酷黑.ttf"), info.SourceFile);
        var text = (ExAsset.VisionTextBehaviourTMPro)GraphicSystemManager.CreateText();
        var clip = new TextClip { data = new VisionGraphicData() };
        clip.ExtraData.Text = "字";
        clip.ExtraData.Style = RedOutlinedStyle;
        clip.ExtraData.FontName = info.DisplayName;
        clip.ExtraData.FontRefer = info.SourceFile;
        text.SetText(clip);
        Assert.Equal(("站酷黑", info.SourceFile), (text.TextComponent.font.name, text.TextComponent.font.sourceFontFile.name));
        Assert.Equal(info.SourceFile, VisionHelper.ToObject<TextClip>(VisionHelper.ToJson(text.GetClip())).ExtraData.FontRefer);
        // a font whose file is gone falls back to the default font
        clip.ExtraData.FontRefer = Path.Combine(online, "gone.ttf");
        text.SetText(clip);
        Assert.Same(ResMgr.DefaultFont, text.TextComponent.font);
    }

    [Fact]
    public void PowerPointImportStopsAtTheSignInCheckAndUploadsNothing()
    {
        // a conversion of this deck is already in the download cache
        var deck = Path.Combine(dir, "课件.pptx");
        File.WriteAllText(deck, "slides");
        var cache = Path.Combine(Storage.Download, "PowerPoint");
        Directory.CreateDirectory(cache);
        using (var zip = new Ionic.Zip.ZipFile())
        {
            zip.AddEntry("ppt-info.json", "{\"count\":0,\"slides\":[]}");
            zip.Save(Path.Combine(cache, "课件.zip"));
        }
        var overlay = Overlay();
        Run(GlobalCanvas.InitializedGlobalUIContent(), 20);
        var editor = PlantEditor();
        try
        {
            // the import panel, as the editor's overlay makes it
            typeof(GlobalCanvas).GetMethod("CreatePPTImportPanel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(overlay, null);
            var panel = overlay.PPTImportPanel;
            Assert.True(PlayerLoop.RunUntil(() => panel.Element != null));
            Assert.False(PeldaRel.Common.AccountCenter.IsLogin);

            // the whiteboard editor's PowerPoint drawer lists the deck's earlier import; a click on it imports the deck again
            File.WriteAllText(Path.Combine(editor.BuildBoardEditor.PPTHistoryPath, "课件.json"), VisionHelper.ToJson(new PeldaRel.Module.BuildBoard.PPTHistoryInfo
            {
                pptFilePath = deck, thumbnailPath = Path.Combine(cache, "课件", "thumb.png"),
                transitionFilePath = Path.Combine(cache, "课件"), transitionFileZipPath = Path.Combine(cache, "课件.zip"),
            }));
            var drawer = new PeldaRel.UI.EditorUI.PPTDrawer("PPT");
            var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
            canvas.AddElements(drawer);
            CoroutineProcessor.Begin(canvas.CheckUI(), "ppt drawer");
            Assert.True(PlayerLoop.RunUntil(() => drawer.Element != null));
            PlayerLoop.RunFrames(2);
            drawer.ActiveResource(null);
            PlayerLoop.RunFrames(2);
            var record = drawer.Element.GetComponentsInChildren<PeldaRel.UI.EditorUI.PPTHistoryItemUI>().Single();
            Assert.Equal("课件", record.name);
            record.OnPointerClick(null);
            Assert.True(panel.Element.gameObject.activeSelf);

            // an unsigned user is told to sign in, the panel closes, and nothing is uploaded, downloaded or unpacked
            Assert.True(PlayerLoop.RunUntil(() => !panel.Element.gameObject.activeSelf, 10));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == "用户未登录，请先登录后再重新导入PPT。" && t.gameObject.activeInHierarchy);
            Assert.Null(panel.CurPPTFolderPath);
            Assert.Equal(new[] { Path.Combine(cache, "课件.zip") }, Directory.GetFileSystemEntries(cache));
        }
        finally { ClearEditor(); }
    }

    /// <summary>
    /// The open editor with what a whiteboard's jobs reach (its history, stage, timelines, board module and media centre),
    /// built by the editor's own constructor and the module constructors its start runs.
    /// </summary>
    static PeldaRelEditor PlantEditor()
    {
        var editor = (PeldaRelEditor)Activator.CreateInstance(typeof(PeldaRelEditor), true);
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        typeof(PeldaRelEditor).GetProperty("TimelineSystem").SetValue(editor, new PeldaRel.Timelines.TimelineSystem());
        typeof(PeldaRelEditor).GetField("editorSceneRootModule", flags).SetValue(editor, new PeldaRel.EditorSceneModule());
        typeof(PeldaRelEditor).GetField("m_BuildBoard", flags).SetValue(editor, new PeldaRel.Module.BuildBoardModule());
        typeof(PeldaRelEditor).GetField("m_MediaCenter", flags).SetValue(editor, new MediaCenter());
        typeof(PeldaRelEditor).GetField("canvasModule", flags).SetValue(editor, new CanvasModule());
        // the font module, with its default font already downloaded
        var defaultFont = Path.Combine(Storage.Download, "Fonts", "Online", "思源黑体.ttf");
        Directory.CreateDirectory(Path.GetDirectoryName(defaultFont));
        if (!File.Exists(defaultFont)) File.WriteAllText(defaultFont, "default font");
        typeof(PeldaRelEditor).GetField("fontModule", flags).SetValue(editor, new PeldaRel.Module.FontModuleCenter());
        var timelineView = new GameObject("timeline view", typeof(RectTransform));
        timelineView.SetActive(false);
        editor.TimelineGUI = timelineView.AddComponent<PeldaRel.EditorUI.TimelineGUIManager>();
        typeof(PeldaRelEditor).GetProperty("editorInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, editor);
        // its component, still switched off as the editor's start leaves it until the modules start
        var component = (Behaviour)new GameObject("Editor").AddComponent(typeof(PeldaRelEditor).GetNestedType("EditorComponent", System.Reflection.BindingFlags.NonPublic));
        component.enabled = false;
        typeof(PeldaRelEditor).GetField("singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, component);
        return editor;
    }

    static void ClearEditor()
    {
        typeof(PeldaRelEditor).GetProperty("editorInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        typeof(PeldaRelEditor).GetField("singleton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    static void Ffmpeg(string args)
    {
        var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/ffmpeg", "-hide_banner -loglevel error -y " + args) { UseShellExecute = false });
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
    }

    [Fact]
    public void ABoardGetsAnImageAndAVideoStageWhoseThumbnailFFmpegCutsAndIsSavedWithThem()
    {
        Overlay();
        // the message boxes and progress bar, as the program's start builds them
        Run(GlobalCanvas.InitializedGlobalUIContent(), 20);
        // the program runs Managed/ffmpeg.exe from its folder: here Debian's ffmpeg
        System.Diagnostics.Process.Start("ln", $"-s /usr/bin/ffmpeg \"{Path.Combine(dir, "Managed", "ffmpeg.exe")}\"").WaitForExit();
        var picture = Path.Combine(dir, "画.png");
        var clip = Path.Combine(dir, "片.mp4");
        Ffmpeg($"-f lavfi -i color=c=red:s=320x200 -frames:v 1 \"{picture}\"");
        Ffmpeg($"-f lavfi -i testsrc=size=960x540:rate=25:duration=2 -c:v mpeg4 \"{clip}\"");
        var editor = PlantEditor();
        try
        {
            // the scene editor's whiteboard tab asks the library for its kind by the tab's code, whose folder holds the board
            var tab = editor.SceneEditor.cloudResource.OfType<AmzAssset>().Single(t => t.AssetID == "white-board");
            Assert.EndsWith("/categories/idy0oeq99z", tab.Asset.GetCategoryUrl());
            // the library's whiteboard, loaded from its downloaded bundle as the whiteboard loader loads it
            var bundle = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content", "library", "idy0oeq99z", "白板", "教室白板.ab");
            PeldaRel.BuildBoard.BuildBoardController board = null;
            Run(PeldaRel.BuildBoard.BuildBoardLoader.LoadWhiteBoardAsync(bundle, "教室白板", ctrl => board = ctrl));
            Assert.Equal(("教室白板", new Vector2(1280, 720)), (board.name, board.OriginalSize));
            editor.BuildBoardEditor.Current = board;

            editor.BuildBoardEditor.InsertMediaFileToCurrentWithIndex(picture, 9999);
            editor.BuildBoardEditor.InsertMediaFileToCurrentWithIndex(clip, 9999);
            Assert.True(PlayerLoop.RunUntil(() => board.GetStageCount() == 2, 30), "the video stage was not added");
            Assert.Equal(new[] { BoardGraphicType.Image, BoardGraphicType.Video }, new[] { board.Get(0).Media.Type, board.Get(1).Media.Type });
            Assert.Equal(2.0f, board.Get(1).Duration, 1);

            // the thumbnail is a frame that ffmpeg cut, 144 high
            var thumbnail = Directory.GetFiles(Path.Combine(dir, "thumbnails"), "video_thumbnail_*.jpg").Single();
            Assert.True(FFmpegWrapper.FFMPEG_Util.TryParseVideoMeta(thumbnail, out var meta));
            Assert.Equal(144, meta.MainVideoStream.Height);

            // the stage shown follows the time: the image first, the video after its two seconds
            PlayerLoop.RunFrames(1);
            Player.Seek(1);
            var panel = board.transform.Find("panel").GetComponent<MeshRenderer>().materials[0];
            Assert.Same(board.Get(0).Media.texture, panel.mainTexture);
            Assert.Equal(new Vector2(1280, 720), new Vector2(panel.mainTexture.width, panel.mainTexture.height));

            // saved with the project as its save writes each file, and read back as its load reads it
            board.transform.position = new Vector3(1, 2, 3);
            board.OnSaveFlush();
            var saved = new MemoryStream();
            board.GetConfigFile().CopyThisTo(saved);
            var back = BuildBoardData.CreateFrom(VisionHelper.ToObject(System.Text.Encoding.UTF8.GetString(saved.ToArray())));
            Assert.Equal(new[] { "画", "片" }, back.Board.Stages.Select(stage => stage.Description));
            Assert.Equal((1280, 720, new Vector3(1, 2, 3)), (back.Width, back.Height, back.transform.Position));
            Assert.Equal(BoardGraphicType.Video, back.Board.Stages[1].Media.Type);
            Assert.Equal(2.0, ((BoardVideo)back.Board.Stages[1].Media).meta.Duration.Value.TotalSeconds, 1);

            // deleted, the board leaves the timeline and the project's files; undone, it comes back
            var timelines = editor.TimelineSystem.Timelines.Count;
            editor.Delete(board);
            Assert.Empty(editor.BuildBoard.GetFilesToSave());
            Assert.Equal(timelines - 1, editor.TimelineSystem.Timelines.Count);
            editor.History.Undo();
            Assert.Single(editor.BuildBoard.GetFilesToSave());
            Assert.Equal(timelines, editor.TimelineSystem.Timelines.Count);
        }
        finally { ClearEditor(); }
    }

    /// <summary>A new layer, dropped where the user clicks as the deployer finishes it, and opened in the canvas editor.</summary>
    static ICanvasLayer DropLayer(PeldaRelEditor editor)
    {
        var layer = editor.CanvasModule.CreateBlankCanvas().Source;
        PlayerLoop.RunFrames(1);
        layer.PrecheckComponents();
        layer.OnCreateNew();
        layer.OnCanvasCreateFinished();
        typeof(CanvasEditorModule).GetField("activeCanvas", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(editor.CanvasModule.CanvasEditor, layer);
        return layer;
    }

    [Fact]
    public void ALayerWithAnImageAtItsRealSizeAndATextIsSavedAndBuiltAgainFromItsFile()
    {
        var picture = Path.Combine(dir, "图.png");
        Ffmpeg($"-f lavfi -i color=c=blue:s=300x150 -frames:v 1 \"{picture}\"");
        var editor = PlantEditor();
        try
        {
            var layer = DropLayer(editor);
            Assert.NotNull(layer.File);

            // an image at its own size as the canvas editor adds it, and a new text from the text drawer's button
            CanvasEditorProperty.CreateImage(layer, null, picture);
            var drawer = new PeldaRel.UI.EditorUI.CanvasTextDrawer();
            var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
            canvas.AddElements(drawer);
            CoroutineProcessor.Begin(canvas.CheckUI(), "text drawer");
            Assert.True(PlayerLoop.RunUntil(() => drawer.CanvasTextDrawerUI != null && drawer.Rect.GetComponentInChildren<Button>() != null));
            var addText = drawer.Rect.GetComponentInChildren<Button>();
            PlayerLoop.RunFrames(1);
            addText.onClick.Invoke();
            var text = layer.Texts.Single();
            Assert.Equal(new Vector2(300, 150), layer.Images.Single().Rect.sizeDelta);
            Assert.Equal("新建文本", ((ExAsset.VisionTextBehaviourTMPro)text).TextComponent.text);

            // each shows at its time: the image for its second, the text for its two
            string Shown(float time)
            {
                Player.Seek(time);
                return string.Join(",", new VisionGraphicBehaviour[] { layer.Images.Single(), text }.Where(g => g.gameObject.activeSelf).Select(g => g is VisionTextBehaviour ? "text" : "image"));
            }
            Assert.Equal("image,text", Shown(0.5f));
            Assert.Equal("text", Shown(1.5f));
            Assert.Equal("", Shown(2.5f));
            // renamed through its name in the properties panel
            layer.Component.Properties.OfType<PeldaRel.Properties.Property_NameField>().Single().SetName("标题层");

            // saved to its file in the work cache, and built again from it as a project's load does, in a scene without it
            layer.File.Flush();
            var saved = CanvasLayerProfile.CreateFromFile(layer.File.Path);
            Assert.Equal(("标题层", layer.guid), (saved.ComponentName, saved.guid));
            Assert.Equal(new Vector2(300, 150), saved.images.Single().data.Size);
            Assert.Equal(layer.guid, saved.texts.Single().CanvasGUID);
            Assert.Contains(saved.images.Single().ExtraData.ImageID, layer.File.ListDependence());

            UnityEngine.Object.DestroyImmediate(layer.gameObject);
            new VisionFileCreationCanvasLayer().Handle(saved);
            PlayerLoop.RunFrames(12);
            var again = UnityEngine.Object.FindObjectsOfType<CanvasLayerCustom>().Single();
            Assert.Equal("标题层", again.name);
            Assert.Equal(new Vector2(300, 150), again.Images.Single().Rect.sizeDelta);
            Assert.Equal("新建文本", ((ExAsset.VisionTextBehaviourTMPro)again.Texts.Single()).TextComponent.text);
        }
        finally { ClearEditor(); }
    }

    [Fact]
    public void ATextIsTypedStyledGivenAFontAndRecolouredThroughItsPropertiesRowAndThePicker()
    {
        var overlay = Overlay();
        var editor = PlantEditor();
        try
        {
            var layer = DropLayer(editor);
            var text = (ExAsset.VisionTextBehaviourTMPro)CanvasEditorProperty.CreateText(layer, 0, 2);
            // its clip as the timeline view draws it, whose properties the panel shows
            text.timeline.ComputeNeedToDrawItem();
            var info = text.timeline.GetClipProperties().OfType<PeldaRel.Properties.TextInfoProperty>().Single();
            var row = UIMgr.Load<PeldaRel.UI.Setting.FontItem>(overlay.uiCanvas.Rect);
            PlayerLoop.RunFrames(1);
            row.SetData(info);
            var tmp = text.TextComponent;

            // typed words, a size and bold reach the text
            var words = row.GetComponentInChildren<PeldaRel.UI.Setting.SettingInputArea>().GetComponentInChildren<InputField>();
            words.text = "你好世界";
            words.onEndEdit.Invoke(words.text);
            Assert.Equal("你好世界", tmp.text);
            var size = row.transform.Find("font/sizeCon").GetComponentInChildren<InputField>();
            size.onEndEdit.Invoke("60");
            Assert.Equal(60, tmp.fontSize);
            // a click: the pointer is over the button as it goes down
            row.transform.Find("font/styleCon/Bold").GetComponent<Interactable>().OnPointerEnter(null);
            Press(row.transform.Find("font/styleCon/Bold").GetComponent<Interactable>());
            Assert.Equal(TMPro.FontStyles.Bold, tmp.fontStyle);
            Assert.Equal((int)TMPro.FontStyles.Bold, text.TextData.FontStyle);

            // the colour button opens the RGBA picker; a recommended colour recolours the text
            Press(row.transform.Find("font/colorCon/icon").GetComponent<Interactable>());
            Assert.True(PlayerLoop.RunUntil(() => overlay.IsARGBPanelRunning));
            PlayerLoop.RunFrames(2);
            var swatch = overlay.ARGBPopPanel.pnl.GetComponentsInChildren<ColorButton>()[2];
            Press(swatch);
            PlayerLoop.RunFrames(1);
            Assert.Equal(new Color(0x9C / 255f, 0x27 / 255f, 0xB0 / 255f), tmp.color);
            Assert.Equal("你好世界", text.GetClip().ExtraData.Text);

            // the font button lists the fonts as the start-up font list wrote them; the one on this machine is chosen
            var online = Path.Combine(Storage.Download, "Fonts", "Online");
            File.WriteAllText(Path.Combine(online, "站酷黑.ttf"), "a downloaded font");
            var fonts = new[] { new Evravel.AnimizRest.AnimizAssetInfo { name = "站酷黑", url = "http://fonts.test/1.ttf" },
                new Evravel.AnimizRest.AnimizAssetInfo { name = "庞门正道", url = "http://fonts.test/2.ttf" } };
            Directory.CreateDirectory(Path.GetDirectoryName(PeldaRel.UI.VisionFontSelector.GetFontTemplistLocation_Cn()));
            File.WriteAllText(PeldaRel.UI.VisionFontSelector.GetFontTemplistLocation_Cn(), VisionHelper.ToJson(fonts, false));
            File.WriteAllText(PeldaRel.UI.VisionFontSelector.GetFontTemplistLocation_En(), "[]");
            Press(row.transform.Find("font/fontCon").GetComponent<Interactable>());
            PlayerLoop.RunFrames(5);
            var items = UnityEngine.Object.FindObjectOfType<PeldaRel.UI.FontSelectorPopup>().GetComponentsInChildren<PeldaRel.UI.FontSelectorPopupItem>().Where(i => i.Data != null).ToArray();
            Assert.Equal(new[] { "站酷黑", "庞门正道" }, items.Select(i => i.name));
            Assert.Equal(new[] { false, true }, items.Select(i => i.transform.Find("downloadButton").gameObject.activeSelf));
            Press(items[0]);
            Assert.Equal(Path.Combine(online, "站酷黑.ttf"), text.TextData.FontRefer);
            Assert.Equal(("站酷黑", Path.Combine(online, "站酷黑.ttf")), (tmp.font.name, tmp.font.sourceFontFile.name));
        }
        finally { ClearEditor(); }
    }

    /// <summary>A colour that a style's text form (three decimals) keeps exactly.</summary>
    static readonly Color Gold = new Color(1, 0.75f, 0);

    [Fact]
    public void ATextMadeFromATextPresetTakesItsStyleAndKeepsItInItsClip()
    {
        // a text style of the library's canvas text tab, as its downloaded file holds it
        var preset = PeldaRel.FontStyleData.Template_TMPro_SDF();
        preset.Name = "黄字蓝边";
        preset.Properties[0].Fields = preset.Properties[0].Fields.Where(f => f.FieldName != PeldaRel.FontStyleData._FaceColor)
            .Append(new PeldaRel.ShaderProperty(PeldaRel.FontStyleData._FaceColor, Gold)).ToArray();
        var file = Path.Combine(dir, "黄字蓝边" + PeldaRel.FontStyleData.FILE_EXTENSION);
        File.WriteAllText(file, VisionHelper.ToJson(preset));
        var editor = PlantEditor();
        try
        {
            var layer = DropLayer(editor);
            CanvasEditorProperty.CreateText(layer, new Evravel.AnimizRest.AnimizAssetInfo { name = "黄字蓝边" }, file, false);
            var text = (ExAsset.VisionTextBehaviourTMPro)layer.Texts.Single();
            Assert.Equal("新建文本（黄字蓝边）", text.name);
            var material = text.TextComponent.fontMaterial;
            Assert.Equal((PeldaRel.FontStyleData.SHADER_SDF, Gold), (material.shader.name, material.GetColor("_FaceColor")));

            // the saved clip carries the style, and a text made from it again looks the same
            var saved = VisionHelper.ToObject<TextClip>(VisionHelper.ToJson(text.GetClip()));
            var again = (ExAsset.VisionTextBehaviourTMPro)GraphicSystemManager.CreateText();
            again.SetText(saved);
            Assert.Equal((PeldaRel.FontStyleData.SHADER_SDF, Gold),
                (again.TextComponent.fontMaterial.shader.name, again.TextComponent.fontMaterial.GetColor("_FaceColor")));

            // the style's own material, and a font asset's, take its shader and colour
            again.TextComponent.UsePreset(preset);
            Assert.Equal((PeldaRel.FontStyleData.SHADER_SDF, Gold), (again.TextComponent.fontSharedMaterial.shader.name, again.TextComponent.fontSharedMaterial.GetColor("_FaceColor")));
            preset.ApplyTo(again.TextComponent.font);
            Assert.Equal((PeldaRel.FontStyleData.SHADER_SDF, Gold), (again.TextComponent.font.material.shader.name, again.TextComponent.font.material.GetColor("_FaceColor")));

            // a style read off a material keeps its face texture
            material.SetTexture(PeldaRel.FontStyleData._FaceTex, new Texture2D(2, 2));
            var read = PeldaRel.FontStyleData.CreateFrom(material);
            Assert.NotEmpty(read.Properties[0].Fields[0].Value.GetTextureInfo().TexID);
            // and gives it to another material
            var other = new Material(material.shader);
            read.ApplyTo(other);
            Assert.Equal((2, 2), (other.GetTexture(PeldaRel.FontStyleData._FaceTex).width, other.GetTexture(PeldaRel.FontStyleData._FaceTex).height));
        }
        finally { ClearEditor(); }
    }

    [Fact]
    public void ALayersQuickOptionsLockItAgainstDeletingAndDeleteItFromTheProjectUndoably()
    {
        var overlay = Overlay();
        Run(GlobalCanvas.InitializedGlobalUIContent(), 20);
        var editor = PlantEditor();
        try
        {
            var layer = DropLayer(editor);
            var file = layer.File;
            string Options() => string.Join(",", editor.CanvasModule.ShowQuickOptions(layer.Component).GetItems().Select(b => b.text));
            void Touch(string name) => editor.CanvasModule.ShowQuickOptions(layer.Component).GetItems().Single(b => b.text == name).callback();
            Assert.Equal("编辑,锁定,删除", Options());

            // locked, it offers only unlocking, and deleting it is refused
            Touch("锁定");
            Assert.Equal("解锁", Options());
            editor.Delete(layer.Component);
            Assert.False(layer.Component.MarkAsDestroyed);
            Touch("解锁");

            // deleted, it leaves the project's work cache; undone, it comes back
            Touch("删除");
            Assert.True(layer.Component.MarkAsDestroyed);
            Assert.DoesNotContain(file, editor.cache.Root.GetFiles(false));
            editor.History.Undo();
            Assert.False(layer.Component.MarkAsDestroyed);
            Assert.Contains(file, editor.cache.Root.GetFiles(false));
        }
        finally { ClearEditor(); }
    }

    [Fact]
    public void TheWhiteboardEditorShowsATileAStageAndATilesDeleteButtonRemovesItsStage()
    {
        var overlay = Overlay();
        Run(GlobalCanvas.InitializedGlobalUIContent(), 20);
        var first = Path.Combine(dir, "第一页.png");
        var second = Path.Combine(dir, "第二页.jpg");
        Ffmpeg($"-f lavfi -i color=c=red:s=320x200 -frames:v 1 \"{first}\"");
        Ffmpeg($"-f lavfi -i color=c=green:s=320x200 -frames:v 1 \"{second}\"");
        var editor = PlantEditor();
        try
        {
            var bundle = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content", "library", "idy0oeq99z", "白板", "教室白板.ab");
            PeldaRel.BuildBoard.BuildBoardController board = null;
            Run(PeldaRel.BuildBoard.BuildBoardLoader.LoadWhiteBoardAsync(bundle, "教室白板", ctrl => board = ctrl));
            editor.BuildBoardEditor.Current = board;
            editor.BuildBoardEditor.InsertMediaFileToCurrent(first);
            editor.BuildBoardEditor.InsertMediaFileToCurrent(second);

            // the stage list below the view, as the editor's page builds it
            var panel = new PeldaRel.BuildBoard.SpecialUI.BuildBoardEditorPanel();
            overlay.uiCanvas.AddElements(panel);
            Run(panel.CheckUI());
            PlayerLoop.RunFrames(3);
            PeldaRel.BuildBoard.SpecialUI.BuildBoardStageUI[] Tiles() =>
                panel.Rect.GetComponentsInChildren<PeldaRel.BuildBoard.SpecialUI.BuildBoardStageUI>().OrderBy(t => t.Rect.anchoredPosition.x).ToArray();
            Assert.Equal(new[] { "第一页", "第二页" }, Tiles().Select(t => t.name));
            Assert.Equal(new[] { "1", "2" }, Tiles().Select(t => t.transform.Find("indexLabel").GetComponent<Text>().text));
            Assert.Equal("2秒", Tiles()[0].transform.Find("timeLabel").GetComponent<Text>().text);
            Assert.NotNull(panel.Rect.GetComponentsInChildren<Button>().SingleOrDefault(b => b.name.StartsWith("AddStageButton")));

            Tiles()[0].transform.Find("deleteButton").GetComponent<Button>().onClick.Invoke();
            PlayerLoop.RunFrames(3);
            Assert.Equal("第二页", board.Get(0).Description);
            Assert.Equal(new[] { "第二页" }, Tiles().Select(t => t.name));
        }
        finally { ClearEditor(); }
    }

    /// <summary>
    /// Runs the player as the README's start command does, with a script, in a fresh working folder that holds the install
    /// folder's data and a fresh home whose desktop has a PNG, a JPG, a short video and a deck made for the run; inspect
    /// reads the home folder before both go.
    /// </summary>
    static string RunPlayer(IEnumerable<string> script, Action<string> inspect = null, string assetHost = null) =>
        StartTests.RunScript(string.Join("\n", script), home =>
        {
            var desktop = Directory.CreateDirectory(Path.Combine(home, "Desktop")).FullName;
            Ffmpeg($"-f lavfi -i color=c=red:s=64x48 -frames:v 1 \"{Path.Combine(desktop, "red.png")}\"");
            Ffmpeg($"-f lavfi -i color=c=blue:s=80x60 -frames:v 1 \"{Path.Combine(desktop, "blue.jpg")}\"");
            Ffmpeg($"-f lavfi -i testsrc=s=160x120:d=2 -pix_fmt yuv420p \"{Path.Combine(desktop, "clip.mp4")}\"");
            File.WriteAllText(Path.Combine(desktop, "deck.pptx"), "a deck");
        }, assetHost, inspect).output;

    /// <summary>The README's way into the editor's 创建动画 page on a new blank project.</summary>
    static readonly string[] ToTheEditor =
    {
        "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
        "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 场景加载完成", "wait 60",
        "click Button-是", "wait 100", "click Navigation Bar/导航/createAnimation", "wait 100",
    };

    /// <summary>The output from the script's first line that starts with from.</summary>
    static string After(string output, string from) => output.Substring(output.IndexOf("[script] > " + from, StringComparison.Ordinal));

    [Fact]
    public void ThroughThePlayerALayerGetsAStyledTextMovedAndResizedByItsBoxAndAPngAndAJpgAtTheirSizesIsNamedAndIsSavedWithTheProject()
    {
        LitJson.JsonData layer = null;
        var output = RunPlayer(ToTheEditor.Concat(new[]
        {
            "click 类型选择器/画布", "wait 60", "click 画布资源绘制器/Button-6px-2(Clone)", "wait 60", "click [DisplayBlock]", "wait 60",
            "click [DisplayBlock]", "wait 60", "click buttonsViewUI/view/prefab(Clone)", "wait 100", "click AddTextButton(Clone)", "wait 60",
            "click [DisplayBlock]", "wait 30", "dump \"[Editor View UI]\"",
            // the text is resized by its box's corner, moved by its box, typed, sized and made bold in its properties
            "drag \"SelectedBox(Clone)/Right Lower Corner\" 40 -20", "wait 30", "drag SelectedBox(Clone) 100 50", "wait 30",
            "type TextInfoProperty/area/input 你好世界", "type TextInfoProperty/font/sizeCon/input 60",
            "click TextInfoProperty/font/styleCon/Bold", "wait 30",
            // its colour button's RGBA picker recolours it by a typed hex, then by a drag on the hue slider
            "click TextInfoProperty/font/colorCon/icon", "wait 60", "type ARGBColorPnl/hex/input 00FF80", "wait 30", "dump 新建画布",
            "drag ARGBColorPnl/hue/slider 40 0", "wait 30", "dump 新建画布",
            // two images on the text: a click where all three are selects the top one, the blue image
            "click 类型选择器/图像", "wait 60", "click 通用资源绘制器/搜索框/Button-导入", "wait 60", "type fileNameInputField red.png",
            "click StatusBar/open", "wait 60", "click 通用资源绘制器/搜索框/Button-导入", "wait 60", "type fileNameInputField blue.jpg",
            "click StatusBar/open", "wait 60", "click [DisplayBlock]", "wait 30", "dump Property_NameField",
            "dump 时间轴UI容器", "click CanvasEditorTip/exit", "wait 100",
            // the ambient light's sky row opens the HSV picker with intensity: a drag on its R slider, then a hex typed in the row
            "click AmbientLightingProperty/sky/box/icon", "wait 60", "drag HVSColorPnl/R/slider -40 0", "wait 30", "dump AmbientLightingProperty",
            "type AmbientLightingProperty/sky/box/input 3366FF", "wait 30", "dump AmbientLightingProperty",
            // out of the canvas editor, a click on the stage selects the layer, named in its properties
            "click [DisplayBlock]", "wait 60", "type Property_NameField/name 封面", "wait 30", "key ctrl+S", "wait 60", "type fileNameInputField c1", "click StatusBar/save", "wait-for 保存完成", "quit",
        }), home =>
        {
            Assert.True(File.Exists(Path.Combine(home, "Desktop", "c1.vscene")));
            var file = Directory.GetFiles(home, "canvaslayer_*.json", SearchOption.AllDirectories).Single();
            layer = LitJson.JsonMapper.ToObject(File.ReadAllText(file));
        });
        // a click on the text selects it: its selection box is drawn
        Assert.Contains("SelectedBox(Clone)", After(output, "dump \"[Editor View UI]\""));
        Assert.Contains("name input=\"blue\"", After(output, "dump Property_NameField").Split(new[] { "[script] > dump 时间轴UI容器" }, StringSplitOptions.None)[0]);
        Assert.Contains("[MessageBox] : 保存完成!", output);
        // the saved layer holds its name, both images at their real sizes and the added text
        Assert.Equal("封面", (string)layer["ComponentName"]);
        var images = layer["images"];
        Assert.Equal(new[] { "red 64x48", "blue 80x60" }, Enumerable.Range(0, images.Count).Select(i =>
            $"{images[i]["data"]["Name"]} {images[i]["ExtraData"]["OriginSize"]["x"]}x{images[i]["ExtraData"]["OriginSize"]["y"]}"));
        var text = layer["texts"][0];
        Assert.Equal(("你好世界", 60, 1), ((string)text["ExtraData"]["Text"], (int)text["ExtraData"]["FontSize"], (int)text["ExtraData"]["FontStyle"]));
        // 40 by 20 pixels of the corner and 100 by 50 of the box, in the canvas's units
        Assert.Equal("264x102 at 253,84", $"{(int)(double)text["data"]["Size"]["x"]}x{(int)(double)text["data"]["Size"]["y"]}"
            + $" at {(int)(double)text["data"]["Position"]["x"]},{(int)(double)text["data"]["Position"]["y"]}");
        // the text's colour: the typed hex, then the hue taken from the slider (the text's saved data has no field for it)
        var canvases = output.Split(new[] { "[script] > dump 新建画布\n" }, StringSplitOptions.None);
        Assert.Contains("color=00FF80", canvases[1]);
        Assert.Contains("color=3300FF", canvases[2].Split(new[] { "[script] >" }, StringSplitOptions.None)[0]);
        var sky = output.Split(new[] { "[script] > dump AmbientLightingProperty\n" }, StringSplitOptions.None);
        Assert.Contains("input input=\"2AE2FF\"", sky[1].Split(new[] { "equator" }, StringSplitOptions.None)[0]);
        Assert.Contains("input input=\"3366FF\"", sky[2].Split(new[] { "equator" }, StringSplitOptions.None)[0]);
        // each item has its track on the canvas editor's timeline
        var tracks = After(output, "dump 时间轴UI容器");
        foreach (var track in new[] { "TimelineCanvasLayer ] - (新建画布)", "TimelineCanvasGraphic ] - (文本-新建文本)",
            "TimelineCanvasGraphic ] - (图片-red)", "TimelineCanvasGraphic ] - (图片-blue)" })
            Assert.Contains("[ 时间轴 - " + track, tracks);
    }

    [Fact]
    public void ThroughThePlayerTheLightsColourDropsNonHexDigitsTypedInItsBoxAndPickerAndTakesARecommendedColour()
    {
        var output = RunPlayer(ToTheEditor.Concat(new[]
        {
            "type GlobalLightingProperty/color/box/input ZZTOP1", "wait 30", "dump GlobalLightingProperty/color/box",
            "click GlobalLightingProperty/color/box/icon", "wait 60", "type ARGBColorPnl/hex/input 12GG34", "wait 30",
            "dump GlobalLightingProperty/color/box", "click ARGBColorPnl/recommend/items/ColorButton#3", "wait 30",
            "dump GlobalLightingProperty/color/box", "dump ARGBColorPnl/recent/items", "quit",
        }));
        string Box(int n) => output.Split(new[] { "[script] > dump GlobalLightingProperty/color/box" }, StringSplitOptions.None)[n];
        Assert.Contains("input input=\"100000\"", Box(1));
        Assert.Contains("input input=\"123400\"", Box(2));
        Assert.Contains("input input=\"9C27B0\"", Box(3));
        // the typed colour is the picker's recent one
        Assert.Contains("ColorButton", After(output, "dump ARGBColorPnl/recent/items"));
    }

    [Fact]
    public void ThroughThePlayerABoardGetsAnImageAndAVideoStageWithItsThumbnailScaledCopyAndTimelineRowKeptInTheProjectAndItsPptImportStopsAtTheSignInCheck()
    {
        string[] thumbnails = null;
        string scaled = null;
        using (var server = TestServers.StartAssetServer())
        {
            var output = RunPlayer(ToTheEditor.Concat(new[]
            {
                "click 类型选择器/白板", "wait-for-object 教室白板/Image/Status", "wait 200", "click 教室白板/Image/Status",
                "wait-for-no-object 教室白板/Image/Status/downloadButton", "click 教室白板/Image/Status", "wait 300",
                "click [DisplayBlock]", "wait 60", "click buttonsViewUI/view/prefab(Clone)", "wait 60",
                "click AddStageButton(Clone)", "wait 60", "type fileNameInputField red.png", "click StatusBar/open", "wait 60",
                "click AddStageButton(Clone)", "wait 60", "type fileNameInputField clip.mp4", "click StatusBar/open", "wait 400",
                "dump 白板资源编辑栏", "click 类型选择器/幻灯片", "wait 60", "click PPTDrawer/import", "wait 60",
                "type fileNameInputField deck.pptx", "click StatusBar/open", "wait 200", "dump 信息盒子 - BTNS", "click Button-是", "wait 30",
                // out of the board's editor, its timeline row has a block a stage; the project saved and opened again has them too
                "click EditorTip/finish", "wait 100", "dump 时间轴UI容器", "key ctrl+S", "wait 60", "type fileNameInputField b1",
                "click StatusBar/save", "wait-for 保存完成", "key ctrl+O", "wait 60", "type fileNameInputField b1.vscene", "click StatusBar/open",
                "wait-for 初始化主页界面 - 初始化完成 finished", "wait 300", "click Navigation Bar/导航/createAnimation", "wait 100",
                "dump 时间轴UI容器", "quit",
            }), home =>
            {
                thumbnails = Directory.GetFiles(Path.Combine(home, "万彩3D", "thumbnails"));
                var probe = new System.Diagnostics.ProcessStartInfo("ffprobe", "-v error -show_entries stream=width,height -of csv=p=0 \""
                    + Assert.Single(Directory.GetFiles(Path.Combine(home, "万彩3D", "videoCache"))) + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                using (var p = System.Diagnostics.Process.Start(probe)) scaled = p.StandardOutput.ReadToEnd().Trim();
            }, server.Address);
            var tiles = After(output, "dump 白板资源编辑栏");
            Assert.Matches(@"\n    red\n      indexLabel text=""1""[^\n]*\n      timeLabel text=""2秒""", tiles);
            Assert.Matches(@"\n    clip\n      indexLabel text=""2""", tiles);
            // the board editor's slides tab: choosing a deck as an unsigned user stops at the sign-in check's message
            var box = After(output, "dump 信息盒子 - BTNS");
            Assert.Contains("Title text=\"PPT导入错误\"", box);
            Assert.Contains("text=\"用户未登录，请先登录后再重新导入PPT。\"", box);
            var rows = output.Split(new[] { "[script] > dump 时间轴UI容器\n" }, StringSplitOptions.None);
            Assert.Equal(3, rows.Length);
            foreach (var row in rows.Skip(1))
                Assert.Matches(@"\[ 时间轴 - ZalnefenBuildBoard \][^\[]*\n      白板场景：\n(.*\n)*?        red\n(.*\n)*?            shortText text=""No.0 - \[图片\] red""\n(.*\n)*?        clip\n(.*\n)*?            shortText text=""No.1 - \[视频\] clip""", row);
            Assert.DoesNotMatch(@"\[Exception\] (?!System.IO.IOException: Sharing violation)", output);
        }
        Assert.Matches(@"video_thumbnail_\w+\.jpg$", Assert.Single(thumbnails));
        // the video stage's copy at its display size, written by ffmpeg's software path
        Assert.Equal("160,120", scaled);
    }
}
