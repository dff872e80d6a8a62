/*
 * Dialog track for a character: once initialised it builds a dialog animator for the role and
 * forwards timeline seeks to it; seeks before that are ignored.
 */
using UnityEngine;
using Vision.MovieDirector;

public class CharacterDialogBehaviour : CharacterBehaviourComponent<CharacterDialogContent>
{
    private NormalDialogAnimator dialogAnimator;

    public NormalDialogAnimator DialogAnimator => dialogAnimator;

    protected override void onInitialized()
    {
        dialogAnimator = new NormalDialogAnimator(Role);
    }

    public override void Seek(float time)
    {
        dialogAnimator?.Seek(time);
    }
}
