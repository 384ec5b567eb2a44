namespace CybeLix.RenbeNor.Singal.Data
{
    /// <summary>
    /// 信号列表中的快捷方式项（最近使用、快捷1~快捷5）
    /// </summary>
    public class SingalShortcutModel
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string ShortcutName { get; set; }

        /// <summary>
        /// 快捷方式Id，-1 为本地保存的最近场景
        /// </summary>
        public int ShortcutId { get; set; }

        /// <summary>
        /// 用户定义的名称
        /// </summary>
        public string DefineName { get; set; }

        /// <summary>
        /// 分屏类型
        /// </summary>
        public int ScreenType { get; set; }
    }
}
