/*
 * Adapts an Animator to INormalAnimate; the constructor keeps no reference, and flow, Prepare,
 * QuitPlay and Seek each only call EvravelDebug.NotImplementedException.
 */
using UnityEngine;

public class NormalAnimator : INormalAnimate
{

	public NormalAnimator(Animator animator)
	{

	}
	public void flow()
	{
		EvravelDebug.NotImplementedException();
	}

	public void Prepare()
	{
		EvravelDebug.NotImplementedException();
	}

	public void QuitPlay()
	{
		EvravelDebug.NotImplementedException();
	}

	public void Seek(float time)
	{
		EvravelDebug.NotImplementedException();
	}
}
