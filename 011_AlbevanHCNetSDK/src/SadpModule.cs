/*
 * Wraps the SADP discovery SDK. Start registers a device-found callback and begins discovery.
 * SendInquiry clears the known device list and sends an inquiry. ModifyDeviceNetParam_V40 pushes
 * network settings to a device identified by MAC. The blocking SDK calls run on thread-pool tasks,
 * and the raw int results of start, stop and inquiry are wrapped in HikDoResult as they are.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    public class SadpModule:ISadpModule
    {
       

        
        public async Task<HikDoResult> SADP_Start_V40(SadpSDK.PDEVICE_FIND_CALLBACK_V40 deviceFindcallback)
        {
            // Stored in a static SDK field so the delegate outlives this call while native code
            // invokes it.
            SadpSDK.OnPDEVICE_FIND_CALLBACK_V40 = deviceFindcallback;
            return new HikDoResult(await Task.Run(() =>
            {
                // Turns on SDK file logging before discovery starts.
                SadpSDK.SADP_SetLogToFile(3, "C:/sadplog", 1);
                int iRet = SadpSDK.SADP_Start_V40(SadpSDK.OnPDEVICE_FIND_CALLBACK_V40, 0, IntPtr.Zero);
                return iRet;
            }).ConfigureAwait(false));
        }

        
        public async Task<HikDoResult> SADP_Stop()
        {
            return new HikDoResult(await Task.Run(() =>
            {
               int iRet= SadpSDK.SADP_Stop();
                return iRet;
            }).ConfigureAwait(false));
        }

        
        //发送在线设备查询
        public async Task<HikDoResult> SADP_SendInquiry()
        {
            return new HikDoResult(await Task.Run(() =>
            {
                // 清空现有的设备列表
                SadpSDK.SADP_Clearup();
                // 发送在线设备查询
                int iRet = SadpSDK.SADP_SendInquiry();
                return iRet;
            }).ConfigureAwait(false));

        }

        //修改设备网络参数
        public async Task<HikDoResult> SADP_ModifyDeviceNetParam_V40(string macId, string sPassword,SadpSDK.SADP_DEV_NET_PARAM devNetParam,SadpSDK.SADP_DEV_RET_NET_PARAM retNetParam)
        {
            // Marshals both structs into native buffers, then calls the V40 modify and after it
            // the older modify with the same MAC, password and parameters. A result of 0 from
            // either call stops the method and returns the SADP last error code as text. Both
            // buffers are freed in the finally block on every path.
            return await Task.Run<HikDoResult>(() => {

                // 分配和填充设备修改参数结构体
                IntPtr ptrDevNetParam = Marshal.AllocHGlobal(Marshal.SizeOf(devNetParam));
                Marshal.StructureToPtr(devNetParam, ptrDevNetParam, true);

                // 分配和填充设备返回修改结果结构体
                int dwOutBufferSize = Marshal.SizeOf(retNetParam);
                IntPtr ptrRetNetParam = Marshal.AllocHGlobal(dwOutBufferSize);
                Marshal.StructureToPtr(retNetParam, ptrRetNetParam, true);

                try
                {
                    // 调用SADP SDK的修改设备参数接口
                    int result = SadpSDK.SADP_ModifyDeviceNetParam_V40(macId, sPassword, ptrDevNetParam, ptrRetNetParam, (uint)dwOutBufferSize);

                    if (result == 0)
                    {
                        // 如果失败，返回失败错误码
                        return new HikDoResult(false, SadpSDK.SADP_GetLastError().ToString());
                    }
                    result = SadpSDK.SADP_ModifyDeviceNetParam(macId, sPassword, ptrDevNetParam);
                    if (result == 0)
                    {
                        // 如果失败，返回失败错误码
                        return new HikDoResult(false, SadpSDK.SADP_GetLastError().ToString());
                    }

                    return new HikDoResult();
                }
                finally
                {
                    Marshal.FreeHGlobal(ptrDevNetParam);
                    Marshal.FreeHGlobal(ptrRetNetParam);
                }
            }).ConfigureAwait(false);
        }
        
    }
}
