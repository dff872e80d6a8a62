/*
 * Shows a radial fill that grows from empty to full over Duration seconds and then hides itself.
 * SetOn stores a duration and callback, resets the start time and activates the object. Update
 * divides elapsed time by Duration into fillAmount and deactivates the object at 1, which makes
 * OnDisable run the callback once. Init builds the Image at runtime and claims the static
 * instance.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Circle timer 只是在展示进度的工具
/// </summary>
public class CircleTimerGraphic : MonoBehaviour
{
    private RectTransform rect;
    public float Duration = 1;
    [SerializeField]
    private Image graphic;
    public static CircleTimerGraphic Instance
    {
        get => singleton;
    }
    private static CircleTimerGraphic singleton;
    private float starttime;
    private void Start()
    {
    }
    private void OnEnable()
    {
        if (!singleton) singleton = this;
        starttime = Time.time;
    }
    private void OnDestroy()
    {
        singleton = null;
    }
    private void Update()
    {
        // Example: with Duration 2 and 0.5 seconds since starttime, the fill is 0.25.
        var value = (Time.time - starttime) / Duration;
        graphic.fillAmount = value;
        if (value >= 1)
        {
            gameObject.SetActive(false);
        }
    }
    Action onFinished;
    /// <summary>
    /// Runs on any deactivation, not only when the fill completes. It clears the callback
    /// afterwards, so the callback fires at most once per SetOn.
    /// </summary>
    public void OnDisable()
    {
        if (onFinished != null)
        {
            onFinished();
            onFinished = null;
        }
    }
    public void SetOn(float duration = -1, Action callback = null)
    {
        // A duration of zero or less, including the default -1, means one second.
        if (duration <= 0)
        {
            Duration = 1f;
        }
        else
        {
            Duration = duration;
        }
        onFinished = callback;
        // Restarts the timer also when it is already shown, where OnEnable does not run.
        starttime = Time.time;
        gameObject.SetActive(true);
    }

    internal void Init()
    {

        if (transform.parent == null) DontDestroyOnLoad(gameObject);
        rect = EvravelHelper.RawComponent<RectTransform>(gameObject);
        RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(rect);
        graphic = gameObject.AddComponent<Image>() ;
        graphic.sprite = PeldaRel.ResMgr.Load<Sprite>("GlobalProgressDot");
        if (graphic.sprite)
        {
            graphic.SetNativeSize();
            graphic.type = Image.Type.Filled;
        }
        singleton = this;
    }
}
