/*
 * Shows managed-heap usage against a configured memory total as a label and an animated slider,
 * and frees memory on a button press or a periodic check. Update converts both figures to
 * gigabytes each frame and passes them to update_progress. That method moves the slider toward
 * their ratio at 0.5 per second. Update also calls auto_gc at most once per autoGcTimer seconds.
 * ClearMemory unloads unused assets, forces a collection and pins the slider target at 0 until the
 * falling slider reaches it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSharpUsage : MonoBehaviour
{
	private float autoGcTimer = 120f;

	/// <summary>
	/// 1048576 is 2^20 bytes, so 536870912 bytes times byte_to_gigabyte gives 0.5.
	/// </summary>
	private const float byte_to_megabyte = 1f / 1048576f;
	private const float byte_to_gigabyte = 1f / (1048576f * 1024);


	//用于计算内存占用比例
	public Text ramdesc;
	public Slider memory_Slider;
	public Button clearBtn;

	//清内存相关
	private bool isClearing = false;
	private float targetProgress;

	private float lastColleted;
	private float lastAutoGcTime = 0f;



	// Use this for initialization
	void Start()
	{
		clearBtn.onClick.AddListener(ClearMemory);
	}

	private void ClearMemory()
	{
		_clc();
		targetProgress = 0;
		isClearing = true;
	}

	private static void _clc()
    {

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	// Update is called once per frame
	void Update()
	{

		float ram_total_gb = Program.ScheduledMemory * byte_to_gigabyte;
		float ram_used_gb = System.GC.GetTotalMemory(false) * byte_to_gigabyte;
		// Keeps the divisor in update_progress at 1 or more, so a total of 0 or 0.4 GB is shown
		// and used as 1 G.
		if (ram_total_gb < 1f)
		{
			ram_total_gb = 1f;
		}
		update_progress(ram_total_gb, ram_used_gb);
		ramdesc.text = "RAM: " + ram_used_gb.ToString("0.00") + "G / " + ram_total_gb + " G";

		// lastAutoGcTime starts at 0, so the first check runs on the first frame.
		if (lastAutoGcTime < Time.time)
			auto_gc(ram_used_gb);
	}

	void update_progress(float ram_total_gb, float ram_used_gb)
	{

		float progress = memory_Slider.value;
		if (!isClearing)
		{
			targetProgress = ram_used_gb / ram_total_gb;
		}

		if (progress > targetProgress)
		{
			progress -= 0.5f * Time.deltaTime;
			if (progress < targetProgress)
			{
				isClearing = false;
				progress = targetProgress;
			}
		}
		else
		{
			progress += 0.5f * Time.deltaTime;
			if (progress > targetProgress)
			{
				progress = targetProgress;
			}
		}
		memory_Slider.value = progress;
	}

	void auto_gc(float ram_used_gb)
    {
		lastAutoGcTime = Time.time + autoGcTimer;
		// lastColleted starts at 0, so the first check compares all used memory against the
		// threshold; later checks measure growth since the last collection.
		if (ram_used_gb - lastColleted > Program.AutoGCThreadsHoldGB)
        {
			_clc();
			lastColleted = System.GC.GetTotalMemory(false) * byte_to_gigabyte;
		}
	}

}
