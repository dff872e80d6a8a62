/*
 * Reads Windows memory statistics through kernel32's GlobalMemoryStatusEx, returning the filled
 * MEMORYSTATUSEX or throwing Win32Exception carrying the last error code.
 */
using System.Runtime.InteropServices;

public class SystemMemoryInfo
{
	[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
	public static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);

	public static MEMORYSTATUSEX GetMemoryStatus()
	{
		var statusEX = new MEMORYSTATUSEX();
		if (GlobalMemoryStatusEx(statusEX))
		{
			return statusEX;
		}
		throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
	}
}
