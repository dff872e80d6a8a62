/*
 * Canvas layer whose texts, images, canvas and background Image are assigned in the inspector. The
 * prebuilt text and image arrays are handed back as they are, with each TMPro text refreshing its
 * save data first. The background is exposed to the editor through two cached property objects, a
 * toggle for its active state and a colour with alpha. Their change events write straight back to
 * the Image. OnSaveFlush copies the background colour and active state into File, and
 * OnRestoreConfig applies them back.
 */
using TMPro;
using ExAsset;
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties;
using UnityEngine.UI;

public class CanvasLayerCustom : ICanvasLayer
{
    public override Canvas canvas => m_canvas;

    [SerializeField] private Canvas m_canvas;
    [SerializeField] private VisionTextBehaviour[] myTexts;
    [SerializeField] private VisionImageBehaviour[] myImages;
    [SerializeField] private Image backGroundImage;

    private Property_Toggle backgroundImageEnabled;
    private Property_ColorAlpha backgroundColor;

    /// <summary>
    /// The `as` cast selects the TMPro overload of checkItem; every entry must be a
    /// VisionTextBehaviourTMPro, since any other type becomes null and UpdateSaveData would then be
    /// called on null.
    /// </summary>
    protected override VisionTextBehaviour[] GetPrebuildingTexts()
    {
        foreach (var t in myTexts)
        {
            checkItem(t as VisionTextBehaviourTMPro);
        }
        return myTexts;
    }
    /// <summary>
    /// The image check has an empty body, so images come back unchanged.
    /// </summary>
    protected override VisionImageBehaviour[] GetPrebuildinImages()
    {
        foreach (var img in myImages)
        {
            checkItem(img);
        }
        return myImages;
    }

    private void checkItem(VisionImageBehaviour img)
    {

    }

    private void checkItem(VisionTextBehaviourTMPro txt)
    {
        txt.UpdateSaveData();
    }

    /// <summary>
    /// activeInHierarchy is also false when a parent is inactive. An active background yields the
    /// toggle and the colour; an inactive one yields the toggle alone, so colour editing is hidden.
    /// </summary>
    public override PeldaRel.Properties.Core.IProperty[] GetProperties()
    {
        var bglive = backGroundImage.gameObject.activeInHierarchy;
        if (bglive)
        {
            return new PeldaRel.Properties.Core.IProperty[] {
                EnableDisableBackgroundGraphic(),
                getSetBackGroundImageColor(),
            };
        }
        else
        {
            return new PeldaRel.Properties.Core.IProperty[] {
                EnableDisableBackgroundGraphic(),
            };
        }
    }

    /// <summary>
    /// The property is built once and reused, but its Value is re-synced on each call so the editor
    /// shows the current state.
    /// </summary>
    private PeldaRel.Properties.Core.IProperty EnableDisableBackgroundGraphic()
    {
        if (backgroundImageEnabled == null)
        {
            backgroundImageEnabled = new Property_Toggle("启用背景图像", backGroundImage.gameObject.activeInHierarchy);
            backgroundImageEnabled.onValueChanged.AddListener(backgroundEnableStateChanged);
        }
        backgroundImageEnabled.Value = backGroundImage.gameObject.activeInHierarchy;
        return backgroundImageEnabled;
    }

    /// <summary>
    /// Writes activeSelf via SetActive, while reads use activeInHierarchy, so an inactive parent
    /// can still make the toggle read false.
    /// </summary>
    private void backgroundEnableStateChanged(bool isEnabled)
    {
        backGroundImage.gameObject.SetActive(isEnabled);
    }

    /// <summary>
    /// Same create-once, resync-each-call pattern as the toggle.
    /// </summary>
    private PeldaRel.Properties.Core.IProperty getSetBackGroundImageColor()
    {
        if (backgroundColor == null)
        {
            backgroundColor = new Property_ColorAlpha("背景颜色", backGroundImage.color);
            backgroundColor.onValueChanged.AddListener(onBackGroundColorChanged);
        }
        backgroundColor.Value = backGroundImage.color;
        return backgroundColor;
    }

    private void onBackGroundColorChanged(Color newColor)
    {
        backGroundImage.color = newColor;
    }

    /// <summary>
    /// Called by CanvasLayerProfile.Flush just before the profile is serialised, so these two
    /// fields land in the saved JSON; File must be non-null.
    /// </summary>
    public override void OnSaveFlush()
    {
        var goal = File;
        goal.BackGroundColor = backGroundImage.color;
        goal.BackGroundActived = backGroundImage.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Any exception is swallowed. Because the colour is set before the active state, a failure in
    /// between leaves a partly applied background.
    /// </summary>
    protected override void OnRestoreConfig()
    {
        try
        {
            backGroundImage.color = File.BackGroundColor;
            backGroundImage.gameObject.SetActive(File.BackGroundActived);
        }
        catch { }
    }

    /// <summary>
    /// Captures a GameObject and a state at construction; running() applies that state with
    /// SetActive.
    /// </summary>
    private class gameobjectStateDrive : HObjectBehaviour
    {
        public gameobjectStateDrive(GameObject go, bool state)
        {
            this.Go = go;
            this.State = state;
        }

        public GameObject Go { get; }
        public bool State { get; }

        public override void running()
        {
            Go.gameObject.SetActive(State);
        }
    }
}
