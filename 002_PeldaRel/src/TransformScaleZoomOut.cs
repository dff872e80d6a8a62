using UnityEngine;

/// <summary>
/// Pops a bubble out: its uniform scale shrinks from MaximalSize to 0 over Duration seconds, then
/// the component removes itself.
/// </summary>
public class TransformScaleZoomOut : CharacterAnimateScripts
{
    public float MaximalSize = 1;
    public float Duration = 0.2f;

    private float elapsed;

    private void Update()
    {
        elapsed += Time.deltaTime;
        var t = Mathf.Clamp01(elapsed / Duration);
        transform.localScale = Vector3.one * (MaximalSize * (1 - t));
        if (t >= 1)
        {
            Destroy(this);
        }
    }
}
