/*
 * Downloads a skybox material from an asset bundle URL, applies it to the scene and records the
 * choice in the editor's cached sky configuration. The coroutine has to be run by a MonoBehaviour.
 * It fetches the bundle, takes the first material, unloads the bundle while keeping loaded assets,
 * and waits one frame. It then calls SetMaterial, which sets the global skybox, updates skybox
 * cameras and saves the URL, title and thumbnail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Editor3DSceneHelper
{
}

public class Editor3DSceneStatic
{
	public static void SetMaterial(Material skyboxMaiterl, string url, string name, string thumbUrl)
	{
		RenderSettings.skybox = skyboxMaiterl;

		// Only cameras whose clear flags are Skybox also get the material on their Skybox
		// component.
		foreach (var item in UnityEngine.Object.FindObjectsOfType<Camera>())
		{
			if (item.clearFlags == CameraClearFlags.Skybox)
			{
				EvravelHelper.RawComponent<Skybox>(item).material =skyboxMaiterl;
			}
		}

		// Saves the URL, title and thumbnail into the cached sky.json entry, then calls Flush.
		var skycode = PeldaRelEditor.Editor.cache.GetOrCreate<SkyboxConf>("sky.json");
		skycode.AsignSkyData(url, name, thumbUrl);
		skycode.Flush();
	}

	/// <summary>
	/// 加载一个天空材质 设置它并应用它
	/// </summary>
	internal static IEnumerator AsyncLoadMaterialAnSetmat(string bundleUrl, string title, string thumbUrl)
	{
		if (string.IsNullOrEmpty(bundleUrl))
		{
			EvravelDebug.LogError("目标为空, 无法加载为天空盒子");
			yield break;
		}

		var request = UnityWebRequestAssetBundle.GetAssetBundle(bundleUrl);
		yield return request.SendWebRequest();
		var res = DownloadHandlerAssetBundle.GetContent(request);

		if (res == null)
		{
			EvravelDebug.LogWarning($"Can NOT Find '{bundleUrl}'");
			yield break;
		}

		// The first Material in the bundle becomes the skybox.
		var tex = res.LoadAllAssets<Material>();
		var skybox = tex[0];

		// Unload(false) releases the bundle but leaves already loaded assets, including this
		// material, usable.
		res.Unload(false);
		yield return null;

		SetMaterial(skybox, bundleUrl, title, thumbUrl);
	}
}
