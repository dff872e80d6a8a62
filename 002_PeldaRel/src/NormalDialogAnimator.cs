/*
 * On each Seek, finds the character's dialog content whose range contains the time, and shows it
 * on the head-trace canvas when IsDisplayDialogBox is set; otherwise the canvas is hidden.
 */
using UnityEngine;

public class NormalDialogAnimator : IPlayableObject
{
	public CharacterBehaviour Ctrl { get; }

	public NormalDialogAnimator(CharacterBehaviour characterBehaviour)
	{
		Ctrl = characterBehaviour;
	}

	public void Prepare()
	{
	}

	public void QuitPlay()
	{
	}

	public void Seek(float time)
	{
		var dialog = Ctrl.ReferenceFile
			.GetContents<CharacterDialogContent>()
			.Find(d => d.start <= time && d.end >= time);
		if (dialog != null)
		{
			var diag = dialog as CharacterDialogContent;
			if (diag.IsDisplayDialogBox) showContent(diag);
			else hideGuiContent();
		}
		else
		{
			hideGuiContent();
		}
	}

	private void hideGuiContent()
	{
		Ctrl.Canvas.HeadTrace.HideCanvas();
	}

	private void showContent(CharacterDialogContent content)
	{
		Ctrl.Canvas.HeadTrace.DisplayDialog(content);
	}
}
