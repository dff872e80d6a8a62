/*
 * Hangs a world-space canvas on a character so that UI can follow the body and face the editor
 * camera. In Start it builds the canvas at 0.01 scale and searches the hierarchy for the first
 * node whose name contains "head". It places a CharacterHeadTrace at that node's offset. Every
 * frame it turns the canvas toward the camera. On a click it raycasts against this canvas only and
 * sends one click to each DialogRoleText that was hit. Nothing happens until SetCharacter has
 * assigned Role.
 */
using Evravel;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static PeldaRelEditor;

public class CharacterBodyFollowCanvas : MonoBehaviour
{
    [SerializeField]
    private Vector3 eulerMultiple = Vector3.up;

    private Canvas canvas;
    private GraphicRaycaster caster;
    private RectTransform rectTransform;

    public CharacterBehaviour Role { get; private set; }

    public Transform RoleHead { get; private set; }

    public RectTransform Rect => rectTransform;

    public CharacterHeadTrace HeadTrace { get; private set; }

    private void Start()
    {
        if (!Role)
        {
            return;
        }
        GameObject canvasObj = new GameObject("[body canvas]");
        canvasObj.transform.SetParent(transform);
        canvas = canvasObj.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;

        canvas.worldCamera = Editor.CameraModule.EditorCamera;
        caster = canvas.gameObject.AddComponent<GraphicRaycaster>();
        rectTransform = canvas.gameObject.RawComponent<RectTransform>();
        // At 0.01 scale one world unit spans 100 canvas units. This is why CreateRoleHeadTrace
        // multiplies the head offset by 100. A head 1.6 units above the root ends up at local y
        // 160.
        rectTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        rectTransform.localPosition = Vector3.up * -180f;
        rectTransform.localRotation = Quaternion.identity;
        // The chained assignment sets the offsets and both anchors to (0.5, 0.5).
        rectTransform.offsetMin = rectTransform.offsetMax = rectTransform.anchorMax = rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;

        RoleHead = FindFirstMatch(Role.transform, (n => n.ToLower().Contains("head")));
        if (RoleHead)
        {
            CreateRoleHeadTrace();
        }
        else
        {
            Debug.LogError("FindNot Head node");
        }
    }
    private void Update()
    {
        if (!Role)
        {
            return;
        }
        RunpositionClamp();
        if (UserInputUtility.Click)
        {
            PointerEventData eventData = EventSystemUtil.Create();
            List<RaycastResult> lst = new List<RaycastResult>();
            this.caster.Raycast(eventData, lst);
            onClick(lst);
        }
    }
    /// <summary>
    /// Several hits can belong to the same DialogRoleText, so each handler is collected once and
    /// receives a single click with null event data.
    /// </summary>
    protected virtual void onClick(List<RaycastResult> lst)
    {
        List<IPointerClickHandler> execs = new List<IPointerClickHandler>();
        foreach (RaycastResult result in lst)
        {
            var p = result.gameObject.GetComponentInParent<DialogRoleText>();
            if (p && !execs.Contains(p))
            {
                execs.Add(p);
            }
        }
        int max = execs.Count;
        for (int i = 0; i < max; i++)
        {
            execs[i].OnPointerClick(null);
        }
    }

    private void RunpositionClamp()
    {
        // The direction from the canvas to the camera is negated, so the canvas's forward points
        // away from the camera. A world-space canvas shows its front face to the viewer that way.
        Vector3 rotateTo = Editor.CameraModule.EditorCamera.transform.position - this.Rect.position;
        rotateTo = -rotateTo.normalized;
        this.Rect.rotation = Quaternion.LookRotation(rotateTo);
        Vector3 euler = this.Rect.eulerAngles;
        // The angles are passed through VisionHelper.Multiple with eulerMultiple, whose default is
        // (0, 1, 0).
        euler = VisionHelper.Multiple(euler, this.eulerMultiple);
        this.Rect.eulerAngles = euler;
    }

    internal void SetCharacter(CharacterBehaviour role)
    {
        this.Role = role;
    }

    private void CreateRoleHeadTrace()
    {
        var obj = new GameObject("head point");
        obj.transform.SetParent(Rect);
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localPosition = Vector3.zero;
        HeadTrace = obj.AddComponent<CharacterHeadTrace>();
        HeadTrace.SetRectTransform(obj.gameObject.RawComponent<RectTransform>());
        HeadTrace.transform.localPosition = (RoleHead.transform.position - this.Role.transform.position) * 100f;
        HeadTrace.SetRole(Role);
        HeadTrace.oninitFinished();
    }

    /// <summary>
    /// Checks every direct child before recursing, so at each level a matching child wins over
    /// deeper matches under earlier siblings. Returns null when no node matches.
    /// </summary>
    private Transform FindFirstMatch(Transform root, Predicate<string> predicate)
    {
        int size = root.childCount;
        for (int i = 0; i < size; i++)
        {
            if (predicate(root.GetChild(i).name))
            {
                return root.GetChild(i);
            }
        }
        for (int i = 0; i < size; i++)
        {
            Transform son = root.GetChild(i);
            Transform result = FindFirstMatch(son, predicate);
            if (result)
            {
                return result;
            }
        }

        return null;
    }
}
