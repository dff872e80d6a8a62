using UnityEngine;

/// <summary>
/// Pops a bubble in: its uniform scale grows from 0 to MaximalSize over Duration seconds, then the
/// component removes itself.
/// </summary>
public class TransformScaleZoomIn : CharacterAnimateScripts
{
    public float MaximalSize = 1;
    public float Duration = 0.2f;

    private float elapsed;

    public void Init()
    {
        elapsed = 0;
        transform.localScale = Vector3.zero;
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        var t = Mathf.Clamp01(elapsed / Duration);
        transform.localScale = Vector3.one * (MaximalSize * t);
        if (t >= 1)
        {
            Destroy(this);
        }
    }
}
