/*
 * Plain data model for one local signal source: device type, connection details and credentials,
 * with defaults for the room name and the creation time. BackDevice can hold another
 * LocalSignalModel linked to this one.
 */
using RenbeNor.Domain;
using Infrastructure;
using System;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 本地信号
    /// </summary>
    public class LocalSignalModel
    {
        /// <summary>
        /// Display text computed from SignalType's enum description on every read; it has no setter
        /// and no storage of its own.
        /// </summary>
        public string DeviceType => ((DeviceType)SignalType).GetEnumDescription();
        public DeviceType SignalType { get; set; }


        public string IPAddress { get; set; }
        public int DPort { get; set; }
        public string DeviceName { get; set; }
        public string DUser { get; set; }
        public string DPassword { get; set; }
        public int DCannel { get; set; }
        public string CatheterRoomName { get; set; } = "本地";
        public DateTime CreateTime { get; set; }=DateTime.Now;
        public string DeviceId { get; set; }
        public LocalSignalModel BackDevice {  get; set; }


    }
}
