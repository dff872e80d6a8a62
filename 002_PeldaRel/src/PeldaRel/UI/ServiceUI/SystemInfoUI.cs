/*
 * Displays a read-only report of hardware, display, memory policy and working-drive space, with a
 * close button. Update rebuilds the report only while isToUpdateDisplay is set. Start and OnEnable
 * set that flag, so the text is regenerated once each time the window is shown rather than every
 * frame.
 */
namespace PeldaRel.UI.ServiceUI
{
    using System.IO;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityGUIFramework.Core;

    /// <summary>
    /// [系统信息] UI 元素
    /// </summary>
    [Alias(prefabName = "ServiceUI/SystemInfoWindow")]
    public class SystemInfoUI : UIElement
    {
        /// <summary>
        /// Starts true so the first Update fills the text; it is cleared before each rebuild.
        /// </summary>
        private bool isToUpdateDisplay = true;

#pragma warning disable 0649
        [SerializeField] private Button close;
        [SerializeField] private Text details;
#pragma warning restore 0649

        protected override void Start()
        {
            this.close.onClick.AddListener(this.Close);

            this.isToUpdateDisplay = true;
        }

        private void Update()
        {
            if (this.isToUpdateDisplay)
            {
                // Cleared first, so the report is built once per request, and a step that throws
                // is not retried on later frames.
                this.isToUpdateDisplay = false;

                StringBuilder builder = new StringBuilder();

                builder.AppendLine($"处理器:{SystemInfo.processorType} 核心主频: {SystemInfo.processorFrequency} MHz");
                builder.AppendLine($"显卡: {SystemInfo.graphicsDeviceName} 显存: {SystemInfo.graphicsMemorySize} MB");
                builder.AppendLine($"操作系统: {SystemInfo.operatingSystem}");
                builder.AppendLine($"设备唯一标识符: {SystemInfo.deviceUniqueIdentifier}");
                builder.AppendLine($"设备名称: {SystemInfo.deviceName}");
                builder.AppendLine($"内存:{SystemInfo.systemMemorySize} MB");
                builder.AppendLine($"屏幕分辨率: {Screen.currentResolution.width} x {Screen.currentResolution.height}");
                builder.AppendLine($"屏幕刷新率: {Screen.currentResolution.refreshRate}"); // 显示刷新率
                int monitorCount = Display.displays.Length; // 当前显示器数量
                builder.AppendLine($"显示器数量: {monitorCount}"); // 多显示器数量
                builder.AppendLine($"系统内存策略: 系统预留 12% , 余量中获取50%做3D程序预留占用");

                // Converts bytes to megabytes, so 2147483648 becomes 2048.00. A negative value
                // means no memory policy is configured.
                float allocatedMemory = Program.ScheduledMemory / 1024f / 1024f;
                if (allocatedMemory < 0)
                {
                    builder.AppendLine($" :: 当前未配置内存策略.");
                }
                else
                {
                    // The color tag relies on rich text being enabled on the details Text.
                    builder.AppendLine($"当前配置的内存(最大): {allocatedMemory:F2} MB <color=orange>(计划使用为最大(安全)用量,非已用量)</color>");
                }

                // 获取当前工作盘符
                string currentDriveLetter = Program.CurrentDriveLetter;
                builder.AppendLine($"当前工作盘: {currentDriveLetter}");

                // 显示工作盘剩余空间
                long freeSpace = 0;
                // DriveInfo throws for a drive name it cannot use; the error message is shown in
                // place of the free space.
                try
                {
                    freeSpace = new DriveInfo(currentDriveLetter).AvailableFreeSpace;
                    // Integer division truncates, so 1572863999 bytes shows as 1499 MB.
                    builder.AppendLine($"剩余空间: {freeSpace / 1024 / 1024} MB");
                }
                catch (System.Exception ex)
                {
                    builder.AppendLine($"获取剩余空间失败: {ex.Message}");
                }

                // Trim drops the trailing newline left by the last AppendLine.
                this.details.text = builder.ToString().Trim();
            }
        }

        protected override void OnEnable()
        {
            this.isToUpdateDisplay = true;
            // Drawn above its siblings while open; OnDisable moves it back to index 1.
            this.transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            this.transform.SetSiblingIndex(1);
        }
        
        private void Close()
        {
            GlobalCanvas.Singleton.CloseSysInfoWindow();
        }
    }
}
