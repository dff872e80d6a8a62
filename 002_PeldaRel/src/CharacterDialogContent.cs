/// <summary>
/// A speech-bubble clip of a role: its text, its bubble style and the TTS voice bound to it.
/// </summary>
public class CharacterDialogContent : CharacterClipRange
{
    public string text;

    public DialogRoleStylePreset data = new DialogRoleStylePreset();

    public bool IsDisplayDialogBox = true;

    /// <summary>
    /// Object ID of the bound TTS voice; 0 when no voice is bound.
    /// </summary>
    public int BoundVoiceID;

    public string DialogID => data.dialogID;

    /// <summary>
    /// True only when the TTS module holds audio for BoundVoiceID.
    /// </summary>
    public bool IsVoiceBound()
    {
        return PeldaRelEditor.Editor.TTSModule.IsExistAudio(BoundVoiceID);
    }
}
