/*
 * Builds one RenderTransformedMeshesBatch per child MeshRenderer, inactive ones included, and
 * Refresh re-runs every batch. Init must run before Refresh, since Batches is only assigned there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomHandleMeshCache : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer[] renderers;

	public Action Refreshing
	{
		get;
		set;
	}

	public IList<RenderMeshesBatch> Batches
	{
		get;
		set;
	}
	/// <summary>
	/// 更新mesh
	/// </summary>
	internal void Refresh ()
	{
		foreach(RenderMeshesBatch re in Batches)
        {
			re.Refresh();
        }
	}

	internal void Destroy ()
	{
	}
	/// <summary>
	/// 初始化
	/// </summary>
	internal void Init ()
	{
        //查找
		renderers = GetComponentsInChildren<MeshRenderer>(true);
		Batches = new List<RenderMeshesBatch>();
		Batches.Clear();
        //更新
        foreach (MeshRenderer item in renderers)
		{
			MeshFilter meshFilter = item.GetComponent<MeshFilter>();
			// Renderers lacking a mesh or a material get no batch.
			if (meshFilter.mesh && item.material)
			{
				RenderTransformedMeshesBatch batch = new RenderTransformedMeshesBatch(meshFilter.mesh, item.material);
				// Each batch tracks only its own renderer's transform.
				batch.Transforms.Add(meshFilter.transform);
				Batches.Add(batch);
			}
		}
	}
}
