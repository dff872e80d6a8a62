using PeldaRel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An icon that follows the mouse cursor above all UI while a placing or dragging tool is on.
/// SetActive shows the sprite of the name; SetDeActive hides it when that name is the one shown.
/// </summary>
public class CursorGraphic : MonoBehaviour
{
    Image image;
    string current;

    void Awake()
    {
        image = gameObject.RawComponent<Image>();
        image.raycastTarget = false;
        gameObject.SetActive(false);
    }

    public void SetActive(string iconName)
    {
        current = iconName;
        var sprite = ResMgr.Load<Sprite>(iconName);
        if (sprite != null) image.sprite = sprite;
        gameObject.SetActive(true);
        transform.position = Input.mousePosition;
    }

    public void SetDeActive(string iconName)
    {
        if (current != iconName) return;
        current = null;
        gameObject.SetActive(false);
    }

    void Update()
    {
        transform.position = Input.mousePosition;
    }
}
