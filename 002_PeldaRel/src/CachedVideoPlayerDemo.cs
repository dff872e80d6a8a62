/*
 * Shows one frame of a cached video, chosen by a slider. The slider fraction times the cache
 * length gives a seek time, and the texture from Seek is put on a RawImage. While the NoneTex
 * placeholder is active, Update seeks again every frame. A slider change seeks at once.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.TextureCaches;

public class CachedVideoPlayerDemo : MonoBehaviour
{
    public string videofile;
    public Slider progressSlider;
    public RawImage targetex;
    public GameObject NoneTex;
    VideoCache cache;
    private void Start()
    {
        cache = PeldaRel.TextureCaches.VideoCache.MakeEasyCache(this.videofile);
        progressSlider.onValueChanged.AddListener(sliderValueChanged);
    }

    private void Update()
    {
        if (NoneTex.gameObject.activeInHierarchy)
        {
            if (cache != null)
            {
                var progress = progressSlider.value;
                // The slider value is a fraction of the clip, so a value of 0.25 with a Length of
                // 40 gives a time of 10.
                var time = progress * cache.Length;
                RefreshOn(time);
            }
        }
    }

    private void RefreshOn(float time)
    {
        cache.Seek(time, (tex)=> { targetex.texture = tex; });
        // The placeholder reflects targetex.texture at the moment Seek returns, and its visibility
        // also controls the polling in Update.
        NoneTex.gameObject.SetActive(targetex.texture == null);
    }

    private void sliderValueChanged(float sliderFraction)
    {
        var time = sliderFraction * cache.Length;
        RefreshOn(time);

    }
}
