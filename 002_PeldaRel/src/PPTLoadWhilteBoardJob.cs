/*
 * Runs PPT insertion steps in order as one coroutine. It nests each step's coroutine, names the
 * job after the current step and updates progress, and it stops once the task status leaves the
 * accepted range.
 */
using System.Collections;
using QualaDex.Jobs;
using UnityEngine;
using PeldaRel.PowerPoint;
using PeldaRel.BuildBoard;

internal class PPTLoadWhilteBoardJob : Jobs<PPTLoadWhilteBoardJobStep>
{
	public IEnumerator ProcessingAsync(LoadPPTTask args)
	{
		yield return null;
		Prepare();
		base.JobName = base.GroupName;
		float total = jobs.Count;
		int current = 0;
		int i = 0;
		while (i < total)
		{
			PPTLoadWhilteBoardJobStep step = jobs[i];
			current++;
			step.Prepare();
			base.JobName = base.GroupName + " - " + step.JobName;
			yield return step.ProcessingAsync(args);
			base.Progress = current / total;
			EvravelDebug.Tips(base.JobName + " finished.");
			if (!isContinue(args))
			{
				EvravelDebug.TipsError("执行PPT插入任务失败, 停止:" + base.JobName);
				yield break;
			}
			i++;
		}
		base.JobName = base.GroupName;
	}

	private static bool isContinue(LoadPPTTask task)
	{
		LoadStatus status = task.Status;
		// Subtracting 1 and casting to uint makes 0 wrap to a large value, so only status values 1
		// through 7 let the loop go on.
		if ((uint)(status - 1) <= 6u)
		{
			return true;
		}
		return false;
	}

	internal void Add(AsyncProcessingPPTTask step, string stepName)
	{
		Add(new PPTLoadWhilteBoardJobStep(step, stepName));
	}
}
