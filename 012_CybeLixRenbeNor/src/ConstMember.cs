namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 属性变更通知用的属性名
    /// </summary>
    public static class ConstMember
    {
        /// <summary>
        /// nameof makes each value equal its own identifier, so renaming a constant changes the
        /// notified name.
        /// </summary>
        public const string mute = nameof(mute);
        public const string SendVoiceData = nameof(SendVoiceData);
        public const string IsVoiceMr = nameof(IsVoiceMr);
    }
}
