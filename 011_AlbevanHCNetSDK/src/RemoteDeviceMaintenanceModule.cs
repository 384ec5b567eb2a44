/*
 * Empty implementation of the maintenance interface, holding only a parameterless constructor.
 */
using System.Security.Policy;

namespace Albevan.HCNetSDK
{
    public class RemoteDeviceMaintenanceModule:IRemoteDeviceMaintenanceModule
    {


        public RemoteDeviceMaintenanceModule()
        {
         
        }


      
    }
}
