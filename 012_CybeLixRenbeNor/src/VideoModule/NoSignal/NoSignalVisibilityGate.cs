namespace CybeLix.RenbeNor.VideoModule.NoSignal
{
    /// <summary>
    /// 无信号标记的显示/隐藏防抖：连续 showStableCount 次无信号才显示，连续 hideStableCount 次有信号才隐藏
    /// </summary>
    public class NoSignalVisibilityGate
    {
        private readonly int _showStableCount;
        private readonly int _hideStableCount;
        private int _stableCount;
        private bool _visible;

        public NoSignalVisibilityGate(int showStableCount, int hideStableCount)
        {
            _showStableCount = showStableCount;
            _hideStableCount = hideStableCount;
        }

        /// <summary>
        /// 输入一次检测结果，返回防抖后的显示状态
        /// </summary>
        public bool Update(bool isNoSignal)
        {
            if (isNoSignal == _visible)
            {
                _stableCount = 0;
                return _visible;
            }
            _stableCount++;
            if (_stableCount >= (isNoSignal ? _showStableCount : _hideStableCount))
            {
                _visible = isNoSignal;
                _stableCount = 0;
            }
            return _visible;
        }

        /// <summary>
        /// 立即显示（不经过防抖）
        /// </summary>
        public bool ShowImmediately()
        {
            _visible = true;
            _stableCount = 0;
            return _visible;
        }

        /// <summary>
        /// 恢复为隐藏
        /// </summary>
        public void Reset()
        {
            _visible = false;
            _stableCount = 0;
        }
    }
}
