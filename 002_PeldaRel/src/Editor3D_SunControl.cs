/*
 * Lets the user tint a scene light with three HSV sliders and copies the resulting colour onto the
 * light's own mesh materials. Start attaches a nested helper to the light object and seeds the
 * sliders from the light's current colour. It then wires the slider listeners and runs one
 * refresh. After that, every slider change rewrites the three labels, recomputes the light colour
 * and pushes it to the helper's copied materials.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Editor3D_SunControl : MonoBehaviour
{
	[SerializeField] private Light sun;

	[SerializeField] private UnityEngine.UI.Slider hue;
	[SerializeField] private UnityEngine.UI.Slider s;
	[SerializeField] private UnityEngine.UI.Slider v;


	[SerializeField] private Text ht;
	[SerializeField] private Text st;
	[SerializeField] private Text vt;

	private SunLightPointer sunctrol;

	[Header("Options")]
	[SerializeField] private UnityEngine.UI.Button selectCtrl;

	private void Start()
	{
		// The helper must be initialised before the first refresh, because onSliderValueChanged
		// calls its sync.
		sunctrol = sun.gameObject.AddComponent<SunLightPointer>();
		sunctrol.Init(sun);

		// The out variables are named out of order, but the hue, saturation and value results
		// still land on the hue, s and v sliders.
		Color.RGBToHSV(sun.color, out var hsvea, out var hue, out var f);

		this.hue.value = hsvea;
		this.s.value = hue;
		this.v.value = f;

		selectCtrl.onClick.AddListener(this.selectSunlight);
		this.hue.onValueChanged.AddListener(this.onModifyCustomValue);
		this.s.onValueChanged.AddListener(this.onModifyCustomValue);
		this.v.onValueChanged.AddListener(this.onModifyCustomValue);

		// The sliders were seeded before their listeners were attached, so this explicit call
		// performs the first label and colour update.
		onSliderValueChanged();
	}

	private void selectSunlight()
	{
		EvravelDebug.LogError("selectSunlight");
	}

	private void onModifyCustomValue(float arg0)
	{
		onSliderValueChanged();
	}

	private void onSliderValueChanged()
	{
		// Hue is shown on a 0–255 scale and the other two on 0–100, truncated. For example, hue
		// 0.5 shows 127 and saturation 0.333 shows 33.
		ht.text = ((int)(hue.value * 255)).ToString();
		vt.text = ((int)(v.value * 100)).ToString();
		st.text = ((int)(s.value * 100)).ToString();

		sun.color = Color.HSVToRGB(hue.value, s.value, v.value);
		sunctrol.sync();
	}

	/// <summary>
	/// Holds its own copies of the materials on the light's child meshes and recolours them to
	/// match the light.
	/// </summary>
	class SunLightPointer : MonoBehaviour
	{
		private Light sun;
		private List<Material> materials = new List<Material>();

		internal void Init(Light sun)
		{
			this.sun = sun;

			var list = GetComponentsInChildren<MeshRenderer>();
			foreach (var item in list)
			{
				// Each child renderer gets a new material copied from its current one, so sync
				// later tints only these copies.
				var newMat = new Material(item.material);
				item.sharedMaterial = newMat;
				materials.Add(newMat);
			}
		}

		internal void sync()
		{
			foreach (var mat in materials)
			{
				mat.color = sun.color;
			}
		}
	}
}
