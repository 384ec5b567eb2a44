/*
 * Sets a process-wide flag from a WMI scan of display adapters. HasIndependentGPU stays false
 * until SetGPUInfo has run.
 */
using System.Linq;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// GPU信息
    /// </summary>
    public static class GPUInfo
    {
        // gpu是否独显
        public static bool HasIndependentGPU = false;

        /// <summary>
        /// 设置GPU相关信息
        /// </summary>
        public static void SetGPUInfo()
        {
            var searcher = new System.Management.ManagementObjectSearcher("Select * from Win32_VideoController");
            foreach (var obj in searcher.Get())
            {
                var item = (System.Management.ManagementObject) obj;
                // The first adapter with a non-empty PNPDeviceID sets the flag and ends the scan.
                // Nothing here ever resets the flag to false.
                if (!string.IsNullOrEmpty(item["PNPDeviceID"].ToString()))
                {
                    HasIndependentGPU = true;
                    break;
                }
            }
        }
    }
}
