using System;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 用户画像：一次被记录的操作，写入操作文件的一行
    /// </summary>
    public class UserPortrait
    {
        public UserPortrait(string userId, string version, string device, string address, int eventId, string remark)
        {
            Time = DateTime.Now;
            UserId = userId;
            Version = version;
            Device = device;
            Address = address;
            EventId = eventId;
            Remark = remark;
        }

        public DateTime Time { get; }

        public string UserId { get; }

        public string Version { get; }

        public string Device { get; }

        public string Address { get; }

        public int EventId { get; }

        public string Remark { get; }

        public override string ToString() => $"{Time:yyyy-MM-dd HH:mm:ss},{UserId},{Version},{Device},{Address},{EventId},{Remark}";
    }
}
