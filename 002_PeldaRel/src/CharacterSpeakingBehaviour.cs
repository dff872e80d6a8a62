/*
 * Switches an Animator's "_hide_speaking" bool on while the sought time is inside a speak order.
 * When auto mouth sync is on, a dialog content of the role's reference file also counts.
 * Initialization picks the first Animator, searching from this object down through its children,
 * that has the bool, falling back to this object's own Animator. It also records the last layer
 * whose name contains "mouth". The sync flag is stored as a feature on the reference file, and
 * applying a source file turns it on. When not playing, and on quitting play, the bool is forced
 * to false.
 */
using System.Linq;
using UnityEngine;

[AddComponentMenu("__hide__/角色讲述组件")]
public class CharacterSpeakingBehaviour : CharacterBehaviourComponent<CharacterSpeakOrder>
{
    internal const string fature_AutoMouthShape = "_FEATURE_CHARACTER_AUTO_SPEAKING_MOUTH_SYNC";

    public const string FeatureKeyword = "mouthshape";
    const string key_speaking = "_hide_speaking";
    [SerializeField]
    Animator animator;
    bool speaking;
    string MouthLayer;
    int MouthLayerIndex = -1;

    protected override void onInitialized()
    {

        foreach (Animator anim in GetComponentsInChildren<Animator>())
        {
            if (anim.parameters.Select(p => p.name).Contains(key_speaking))
            {
                animator = anim;
                break;
            }
        }
        if (animator == null)
        {
            EvravelDebug.LogWarning("未找到含控制器的动画组件");
            animator = GetComponent<Animator>();
        }
        int count = animator.layerCount;
        for (int i = 0; i < count; i++)
        {
            string layerName = animator.GetLayerName(i);
            // No break here, so with several matching layers the last one is kept.
            if (layerName.ToLower().Contains("mouth"))
            {
                MouthLayer = layerName;
                MouthLayerIndex = i;
            }
        }
        if (MouthLayerIndex < 0)
        {
            EvravelDebug.TipsError("口型控制层级没能找到.");
            
        }
    }

    public bool SyncDialogContent
    {
        get
        {
            // The flag lives in the reference file rather than in this component, so it follows
            // whichever file is applied.
            return Role.ReferenceFile.ContainsFeature(fature_AutoMouthShape);
        }
        set
        {
            if (value)
            {
                Role.ReferenceFile.AddFeatures(fature_AutoMouthShape);
            }
            else
            {
                Role.ReferenceFile.RemoveFeatures(fature_AutoMouthShape);
            }
        }
    }

    public override void ApplySourceFile(VisionFileCharacter file)
    {
        base.ApplySourceFile(file);
        SyncDialogContent = true;
    }

    public override void Seek(float time)
    {
        if (Player.isPlaying)
        {
            var clip = ComputeCrossedClip(time);
            // Reading the current value first means SetBool is called only when the speaking state
            // actually changes.
            speaking = animator.GetBool(key_speaking);
            if (clip != null && !speaking)
            {
                animator.SetBool(key_speaking, true);
            }
            else if (clip == null && speaking)
            {
                animator.SetBool(key_speaking, false);
            }
        }
        else
        {
            animator.SetBool(key_speaking, false);
        }
    }

    public override void QuitPlay()
    {
        float time = animator.speed;
        // With speed 100, the 0.02 s update advances the animator by 2 s of its own time, so the
        // exit from speaking finishes at once. The original speed is then restored.
        animator.speed = 100;
        animator.SetBool(key_speaking, false);
        animator.Update(0.02f);
        animator.speed = time;
    }

    ClipRange ComputeCrossedClip(float t)
    {
        // Speak orders take precedence over dialog content, and among several covering orders the
        // first in list order wins.
        var targetClips = GetList().FindAll((CharacterClipRange clip) => clip.PointIn(t));
        if (targetClips.Count > 0)
        {
            return targetClips.ToArray()[0];
        }
        if (SyncDialogContent)
        {
            // Find returns null when no dialog covers t, which Seek treats as not speaking.
            return Role.ReferenceFile.GetContents<CharacterDialogContent>().Find(d => d.PointIn(t));
        }
        EvravelDebug.TipsWarning("NOT SEEK DIALOG CONTENT");
        return null;
    }   
}
