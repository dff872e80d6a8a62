/*
 * A stacked item that registers with the nearest parent AutoHeightLayout on Start, takes its
 * target y from SetPosition and eases toward it each frame; enabling, disabling and destroying it
 * notify the layout.
 */
using UnityEngine;

public class AutoHeightLayoutClips : RectMonoBehaviour
{
    public float speed = 20;

    private float positionY;

    public float Position => Rect.anchoredPosition.y;

    public float ItemHeight
    {
        get
        {
            if (gameObject.activeInHierarchy)
            {
                return Rect.rect.height;
            }
            else
            {
                return 0;
            }
        }
    }

    internal void SetPosition(float startPosition)
    {
        positionY = startPosition;
    }

    protected override void Start()
    {
        base.Start();
        // No target assigned yet, so it starts one item height down, as an item at offset 0 would.
        if (positionY == 0)
        {
            positionY = -ItemHeight;
        }

        GetComponentInParent<AutoHeightLayout>().Register(this);
    }

    protected override void OnEnable()
    {
        GetComponentInParent<AutoHeightLayout>()?.SetDirty();
    }

    protected override void OnDisable()
    {
        GetComponentInParent<AutoHeightLayout>()?.SetDirty();
    }

    protected override void OnDestroy()
    {
        try
        {
            GetComponentInParent<AutoHeightLayout>()?.UnRegister(this);
        }
        catch
        {
        }
    }

    void Update()
    {
        Vector2 n = Rect.anchoredPosition;
        // At speed 20 and 60 frames per second each frame covers a third of the gap.
        n.y = Mathf.Lerp(n.y, positionY, speed * Time.deltaTime);
        Rect.anchoredPosition = n;
    }
}
