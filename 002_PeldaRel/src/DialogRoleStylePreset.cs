/*
 * Style record for a role dialog bubble. Every property has a default except FontStyle, the angle,
 * the position and the two script fields.
 */
using UnityEngine;
using PeldaRel.Datas;

public class DialogRoleStylePreset
{
    public string dialogID { get; set; } = "role_dialog_def";


    public string dialogMessage { get; set; } = "请输入文本";


    public Color dialogColor { get; set; } = Color.white;


    public Vector3 offset { get; set; } = Vector3.zero;


    public Color fontColor { get; set; } = Color.black;


    public TextAnchor textAlign { get; set; } = TextAnchor.MiddleCenter;


    public float fontSize { get; set; } = 16f;


    /// <summary>
    /// Qualified because UnityEngine, also imported here, declares its own FontStyle type.
    /// </summary>
    public PeldaRel.Datas.FontStyle FontStyle { get; set; }


    public float dialogLocalScale { get; set; } = 1f;


    public float dialogAngle { get; set; }

    public float dialogPos { get; set; }

    public FontInfo FontInfo { get; set; } = FontInfo.Default;


    public string showDialogScript { get; set; }

    public string hideDialogScript { get; set; }
}
