namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 用户画像中记录的操作
    /// </summary>
    public enum PortaitActionEnum
    {
        ShowMultiScreen = 1,
        ShowPatientsList,
        ShowDatePicker,
        ShowVideoCompare,
        ShowScreenMarker,
        ScreenShot,
        ScreenShotLook,
        RecordMenu,
        ClarityMenu,
        CloudControl,
        OpenCloseVedio,
        OpenVoice,
        VideoZoom,
        PlayPause,
        PlayNormal,
        PlayFast,
        PlaySlow,
        AddComparedFile,
        ComparedPreviousFile,
        ComparedNextFile,
        导管室窗口点击,
        编码视频放大和收缩,
        对比屏幕标记,
        对比屏幕录制,
        对比删除对比屏幕中素材,
    }
}
