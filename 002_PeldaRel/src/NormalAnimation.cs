/*
 * Wraps a legacy Animation and starts it playing when constructed. When no clip is set, it takes
 * the first AnimationClip among the TriLib AssetUnloader allocations and plays it automatically;
 * otherwise it plays the existing clip if it is not playing already. A null Animation leaves the
 * wrapper empty.
 */
using UnityEngine;

public class NormalAnimation : INormalAnimate
{
	private Animation anim;

	public NormalAnimation(Animation anim)
	{
		if (anim == null) return;
		this.anim = anim;
		if (anim.clip == null)
		{
			var allocator = anim.gameObject.GetComponent<TriLibCore.AssetUnloader>();
			if (allocator != null)
			{
				foreach (var item in allocator.Allocations)
				{
					// The Unity bool check skips destroyed allocations.
					if (!item) continue;
					if (item is AnimationClip)
					{
						anim.clip = item as AnimationClip;
						if (anim.clip != null)
						{
							anim.playAutomatically = true;
							anim.Play();
							break;
						}
					}
				}
			}
		}
		else
		{
			if (!anim.isPlaying) anim.Play();
		}
	}

	public void flow()
	{
		EvravelDebug.TipsWarning("实现动画播放");
	}

	public void Prepare()
	{
	}

	public void QuitPlay()
	{
	}

	public void Seek(float time)
	{
	}
}
