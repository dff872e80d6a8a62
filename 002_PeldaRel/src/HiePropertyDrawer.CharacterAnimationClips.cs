/*
 * A clickable animation entry. SetAnimate writes the clip name into both the label and the
 * GameObject name, and a click plays the state with that GameObject name on the character
 * controller, logging instead when none is set. Prepare and Recycle show and hide the entry for
 * pooling.
 */
using CalraRio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// 动作属性编辑者
/// </summary>
public class HieProperties_CharacterAnimationClips : MonoBehaviour, IRecyclable, IPointerClickHandler
{

    [SerializeField]
    private Text NameField;

    /// <summary>
    /// def. default
    /// </summary>
    private CharacterBehaviour Ctrl;

    public void OnInstantiate()
    {
        EvravelDebug.NotImplementedException();
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(Ctrl)
        {
            Ctrl.PlayState(base.name);
        }else
        {
            Debug.Log("Missing controller");
        }
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// add -> instantiate -> set
    /// </summary>
    /// <param name="animateClipName">这个文件的基本名称</param>
    public void SetAnimate(string animateClipName)
    {
        name = NameField.text = animateClipName;
    }
}
