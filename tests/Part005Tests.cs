/*
 * Builds small UI trees through the framework's element wrappers and checks the Unity components,
 * layouts, colours and callbacks they produce. Build is the shared entry point: it makes a canvas
 * holding one panel, adds the children, and runs the canvas's CheckUI coroutine to completion.
 * Layout, text fitting, colour transitions and tweens settle only after PlayerLoop frames, so
 * tests run frames before reading results. Several tests change global state (scale policy, screen
 * resolution, the log callback, default assets) and restore it in finally blocks so later tests
 * see the usual values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Instance;
using Xunit;
using Button = UnityGUIFramework.Essential.Button;
using InputField = UnityGUIFramework.Essential.InputField;
using Toggle = UnityGUIFramework.Essential.Toggle;

public class UGUITreeTests : EngineTest
{
    /// <summary>
    /// A single pointer event, created with a null event system, is reused for every simulated
    /// press, release and enter.
    /// </summary>
    static readonly PointerEventData Pointer = new PointerEventData(null);

    /// <summary>A canvas holding one panel with the options; the panel holds the children.</summary>
    static (UGUICanvas canvas, UGUILayout panel) Build(UGUILayoutOption[] panelOptions, params UGUIElement[] children)
    {
        // The constructor argument 3 becomes the canvas's sorting order, as the first test checks.
        var canvas = new UGUICanvas(3);
        var panel = new UGUILayout("panel", panelOptions);
        canvas.AddElements(panel);
        panel.AddElements(children);
        // Run drives the CheckUI enumerator to its end, so the Unity objects exist when Build
        // returns.
        Run(canvas.CheckUI());
        return (canvas, panel);
    }

    [Fact]
    public void CanvasTreeBuildsWithScalerRaycasterEventSystemAndOptions()
    {
        // Size with topleft and offsets 5, -6 gives anchorMin (0, 1) and an anchored position of
        // (5, -6).
        var sized = new UGUILayout("sized", UGUILayoutOptions.Size(120, 40, UGUILayoutOption.Align.topleft, 5, -6));
        var (canvas, panel) = Build(new[] { UGUILayoutOptions.Padding(10) }, sized);

        var host = canvas.Canvas.gameObject;
        Assert.NotNull(host.GetComponent<CanvasScaler>());
        Assert.NotNull(host.GetComponent<GraphicRaycaster>());
        Assert.Equal(3, canvas.Canvas.sortingOrder);
        Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.Canvas.renderMode);
        Assert.NotNull(EventSystem.current);
        Assert.NotNull(EventSystem.current.GetComponent<StandaloneInputModule>());

        Assert.Same(host.transform, panel.Rect.parent);
        // A padding of 10 on every side leaves the panel 20 smaller than its parent in each
        // dimension; 1900 x 1060 expects a 1920 x 1080 parent.
        Assert.Equal(new Vector2(1900, 1060), panel.Rect.rect.size);
        Assert.Same(panel.Rect, sized.Rect.parent);
        Assert.Equal(new Vector2(120, 40), sized.Rect.rect.size);
        Assert.Equal(new Vector2(5, -6), sized.Rect.anchoredPosition);
        Assert.Equal(new Vector2(0, 1), sized.Rect.anchorMin);
    }

    [Fact]
    public void SecondEventSystemIsNotCreated()
    {
        // The two canvases are built separately, so the second must reuse the EventSystem the
        // first created.
        Build(new UGUILayoutOption[0]);
        Build(new UGUILayoutOption[0]);
        Assert.Single(Object.FindObjectsOfType<EventSystem>());
    }

    /// <summary>
    /// Each cell is a fixed 50 x 20 element that takes part in its parent's auto layout.
    /// </summary>
    static UGUILayout Cell(string name) => new UGUILayout(name, UGUILayoutOptions.Size(50, 20), UGUILayoutOptions.AutoLayoutElement());

    [Fact]
    public void AutoLayoutHorizontalAndVerticalPlaceChildrenInARow()
    {
        var cells = new[] { Cell("a"), Cell("b"), Cell("c") };
        var (_, panel) = Build(new[] { UGUILayoutOptions.Size(400, 200), UGUILayoutOptions.AutoLayoutHorizon(10, AutoLayoutAlign.topleft, left: 4) }, cells);
        // Layout positions are applied only during frames, so they are read after two frames.
        PlayerLoop.RunFrames(2);
        // The panel's pivot is its top-left corner: cells go 4 in, then every 50 + 10.
        Assert.Equal(new[] { 4f, 64f, 124f }, cells.Select(c => c.Rect.localPosition.x).ToArray());

        var rows = new[] { Cell("x"), Cell("y") };
        var (_, column) = Build(new[] { UGUILayoutOptions.Size(400, 200), UGUILayoutOptions.AutoLayoutVertical(5, AutoLayoutAlign.topleft) }, rows);
        PlayerLoop.RunFrames(2);
        // Vertical spacing 5 after a 20-high cell puts the second row at -(20 + 5) = -25.
        Assert.Equal(new[] { 0f, -25f }, rows.Select(c => c.Rect.localPosition.y).ToArray());
    }

    [Fact]
    public void AutoLayoutGridWrapsCellsAndSpreadsColumns()
    {
        var cells = Enumerable.Range(0, 4).Select(i => Cell("g" + i)).ToArray();
        // The cells are 100 x 50 with spacing 10 in a 330-wide panel, and the final 0 is passed as
        // the padding.
        Build(new[] { UGUILayoutOptions.Size(330, 300), UGUILayoutOptions.AutoLayoutGrid(new Vector2(100, 50), 10, AutoLayoutAlign.topleft, UILayoutAutoLayoutTarrget.Elements, 0) }, cells);
        PlayerLoop.RunFrames(2);
        // 3 columns in 330: the gaps widen to 15; the fourth cell starts the second row.
        Assert.Equal(new[] { 0f, 115f, 230f, 0f }, cells.Select(c => c.Rect.anchoredPosition.x).ToArray());
        // The fourth cell wraps to the second row at -(50 + 10) = -60.
        Assert.Equal(new[] { 0f, 0f, 0f, -60f }, cells.Select(c => c.Rect.anchoredPosition.y).ToArray());
        // The grid sets each cell's sizeDelta to its cell size, replacing the 50 x 20 the cells
        // were built with.
        Assert.All(cells, c => Assert.Equal(new Vector2(100, 50), c.Rect.sizeDelta));

        // Padding left 10, right 20, top 30, bottom 40: 2 columns in the 300 between, starting 10 in and 30 down.
        var padded = Enumerable.Range(0, 4).Select(i => Cell("p" + i)).ToArray();
        Build(new[] { UGUILayoutOptions.Size(330, 300), UGUILayoutOptions.AutoLayoutGrid(new Vector2(100, 50), 10, AutoLayoutAlign.topleft, UILayoutAutoLayoutTarrget.Elements, 10, 20, 30, 40) }, padded);
        PlayerLoop.RunFrames(2);
        // Three columns would need 3 × 100 + 2 × 10 = 320, more than the 300 available, so two
        // columns fit and the spare space widens their gap to 100: x = 10 and 10 + 100 + 100 =
        // 210.
        Assert.Equal(new[] { 10f, 210f, 10f, 210f }, padded.Select(c => c.Rect.anchoredPosition.x).ToArray());
        // The rows start 30 down, and the second sits at -30 - (50 + 10) = -90.
        Assert.Equal(new[] { -30f, -30f, -90f, -90f }, padded.Select(c => c.Rect.anchoredPosition.y).ToArray());
    }

    [Fact]
    public void ButtonClicksOnPointerDownAndFitsItsText()
    {
        int clicks = 0;
        // The text is "Open", the second argument is null, and the click callback counts clicks.
        var button = new Button("Open", null, () => clicks++);
        Build(new UGUILayoutOption[0], button);
        PlayerLoop.RunFrames(3);
        var ui = button.ButtonComponent;
        // The component's GameObject is named "Button-" followed by its text.
        Assert.Equal("Button-Open", ui.name);
        // The fitted width is 16 plus 13 × 0.55 per character, so four characters give 16 + 28.6 =
        // 44.6, compared to three decimal places.
        Assert.Equal(16 + 4 * 13 * 0.55f, button.Rect.rect.width, 3);

        // The click fires on pointer down, not on release; after a release, another press counts a
        // second click.
        ui.OnPointerDown(Pointer);
        Assert.Equal(1, clicks);
        ui.OnPointerUp(Pointer);
        ui.OnPointerDown(Pointer);
        Assert.Equal(2, clicks);

        // Built empty, it shows and fits the text it is given later.
        var blank = new Button("");
        Build(new UGUILayoutOption[0], blank);
        PlayerLoop.RunFrames(3);
        // updateDetails replaces the text after the button is built, and the width is fitted again
        // after more frames: 16 + 5 × 13 × 0.55 = 51.75.
        blank.ButtonComponent.updateDetails("Hello", null);
        PlayerLoop.RunFrames(3);
        Assert.Equal(16 + 5 * 13 * 0.55f, blank.Rect.rect.width, 3);
    }

    [Fact]
    public void DisabledButtonShowsDisabledColourWhateverThePointer()
    {
        var button = new Button("Off");
        Build(new UGUILayoutOption[0], button);
        PlayerLoop.RunFrames(3);
        var ui = button.ButtonComponent;
        // Interactable is turned off before the pointer enters, and waiting 0.3 seconds lets any
        // colour transition finish.
        ui.Interactable = false;
        ui.OnPointerEnter(Pointer);
        PlayerLoop.RunUntil(() => false, 0.3f);
        // The colours are compared as strings, so they match to the precision ToString prints.
        Assert.Equal(ButtonColorBlock.Default.Deactived.ToString(), ui.MainGraphic.canvasRenderer.GetColor().ToString());
        // A disabled button also stops being a raycast target.
        Assert.False(ui.MainGraphic.raycastTarget);
    }

    [Fact]
    public void InputFieldRaisesTypingAndSubmit()
    {
        var typed = new List<string>(); var submitted = new List<string>();
        // The list's Add methods serve directly as the typing and submit callbacks.
        var input = new InputField("search") { onTypingText = typed.Add, onSubmitText = submitted.Add };
        Build(new UGUILayoutOption[0], input);
        var ui = (InputFieldUI)input.Element;
        ui.Input.text = "cat";
        // Raising onEndEdit fires both the typing and the submit callbacks with the same text and
        // copies that text to the text component.
        ui.Input.onEndEdit.Invoke(ui.Input.text);
        Assert.Equal(new[] { "cat" }, typed);
        Assert.Equal(new[] { "cat" }, submitted);
        Assert.Equal("cat", ui.TextComponent.text);
        // with no transition set, its background takes the default colours
        Assert.Equal(ButtonColorBlock.Default.Normal, ui.Input.colors.normalColor);
    }

    [Fact]
    public void ToggleGroupKeepsOneToggleOn()
    {
        var toggles = new[] { new Toggle("one"), new Toggle("two"), new Toggle("three") };
        var (_, panel) = Build(new UGUILayoutOption[0], toggles);
        PlayerLoop.RunFrames(2);
        // Toggles under the same panel share one group, and after two frames only the first is on.
        Assert.Equal(new[] { true, false, false }, toggles.Select(t => t.ToggleCom.IsOn));
        Assert.All(toggles, t => Assert.Same(toggles[0].Group, t.Group));

        toggles[2].ToggleCom.OnPointerDown(Pointer);
        Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.ToggleCom.IsOn));
        // Pressing the active toggle again leaves it on, so the group never ends up with none on.
        toggles[2].ToggleCom.OnPointerDown(Pointer);
        Assert.True(toggles[2].ToggleCom.IsOn);
        // A toggle from outside the group changes nothing, and the group goes on switching the others off.
        panel.Element.GetComponent<ToggleGroupUI>().SetActived(null);
        toggles[1].ToggleCom.OnPointerDown(Pointer);
        Assert.Equal(new[] { false, true, false }, toggles.Select(t => t.ToggleCom.IsOn));
    }

    /// <summary>
    /// Target has a public field and a property, so tween can be checked with both a FieldInfo and
    /// a PropertyInfo.
    /// </summary>
    public class Target { public float value; public Vector2 Position { get; set; } }

    [Fact]
    public void TweenBringsAValueToItsTarget()
    {
        var target = new Target();
        var field = typeof(Target).GetField("value");
        // Tweens the field from 0 to 10 over 0.2 seconds.
        UIAnim.tween(target, 0f, 10f, field, 0.2f);
        var seen = new List<float>();
        // The value is sampled each frame until it reaches 10 or 2 seconds pass. An in-between
        // sample shows the value moves gradually rather than jumping.
        PlayerLoop.RunUntil(() => { seen.Add(target.value); return target.value == 10f; }, 2f);
        Assert.Equal(10f, target.value);
        Assert.Contains(seen, v => v > 0 && v < 10);

        // With a duration of 0, the property must still reach its target.
        UIAnim.tween(target, Vector2.zero, new Vector2(4, 8), typeof(Target).GetProperty("Position"), 0);
        PlayerLoop.RunUntil(() => target.Position == new Vector2(4, 8), 2f);
        Assert.Equal(new Vector2(4, 8), target.Position);
    }

    [Fact]
    public void ScalePolicySwitchesAboveHeight1450()
    {
        // The policy and the screen resolution are global, so they are restored in finally.
        var old = UGUIScaler.Policy;
        try
        {
            UGUIScaler.Policy = CanvasScalePolicy.Default;
            Screen.currentResolution = new Resolution { width = 2560, height = 1440 };
            var (low, _) = Build(new UGUILayoutOption[0]);
            PlayerLoop.RunFrames(1);
            // At 1440 high the scaler keeps constant pixel size; at 2160 it switches to scaling
            // with screen size, with a 2560 x 1440 reference.
            Assert.Equal(CanvasScaler.ScaleMode.ConstantPixelSize, low.Canvas.GetComponent<CanvasScaler>().uiScaleMode);

            Screen.currentResolution = new Resolution { width = 3840, height = 2160 };
            var (high, _) = Build(new UGUILayoutOption[0]);
            PlayerLoop.RunFrames(1);
            var scaler = high.Canvas.GetComponent<CanvasScaler>();
            Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
            Assert.Equal(new Vector2(2560, 1440), scaler.referenceResolution);
        }
        finally
        {
            UGUIScaler.Policy = old;
            // The resolution is reset to 1920 x 1080 rather than to a saved value.
            Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
        }
    }

    [Fact]
    public void MissingAssetIsLoggedAndFallsBackToTheDefault()
    {
        var logs = new List<object>();
        var oldLog = UguiManager.onLogReceived;
        // Log messages from the manager are collected here so the test can check for the missing
        // asset's name.
        UguiManager.onLogReceived = logs.Add;
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        // This sprite becomes the fallback for any asset that cannot be found.
        UguiManager.SetDefaultAsset(sprite);
        try
        {
            // The background names an asset, "nothing", that does not exist. The [background]
            // child should get the default sprite, keep the red colour, and a log line should
            // mention the name.
            var (_, panel) = Build(new[] { UGUILayoutOptions.Background(Color.red, "nothing") });
            var bg = panel.Rect.Find("[background]").GetComponent<UnityEngine.UI.Image>();
            Assert.Same(sprite, bg.sprite);
            Assert.Equal(Color.red, bg.color);
            Assert.Contains(logs, l => l.ToString().Contains("nothing"));
        }
        finally { UguiManager.onLogReceived = oldLog; UguiManager.DefaultAssets.Clear(); }
    }
}
