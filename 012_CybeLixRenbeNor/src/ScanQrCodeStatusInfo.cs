/*
 * Holds bindable display state for a QR-code panel: which of the QR image, IsShow404Image, the
 * confirm overlay and the refresh overlay show, plus image opacity and a link address. Each of the
 * four Set methods puts the panel into one state by setting these properties together. Every
 * setter raises PropertyChanged only on a real change, and the initial values equal what
 * SetConected sets.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;

namespace CybeLix.RenbeNor;

public class ScanQrCodeStatusInfo : PropertyChangedBase
{
    bool isShowQrCodeImage = true;

    public bool IsShowQrCodeImage
    {
        get { return isShowQrCodeImage; }
        set
        {
            if (isShowQrCodeImage == value)
            {
                return;
            }
            isShowQrCodeImage = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowQrCodeImage)));
        }
    }
    
    
    
    bool isShow404Image;

    public bool IsShow404Image
    {
        get { return isShow404Image; }
        set
        {
            if (isShow404Image == value)
            {
                return;
            }
            isShow404Image = value;

         
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShow404Image)));
        }
    }

    bool isShowComfirm;

    public bool IsShowComfirm
    {
        get { return isShowComfirm; }
        set
        {
            if (isShowComfirm == value)
            {
                return;
            }
            isShowComfirm = value;

         
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowComfirm)));
        }
    }
    
    bool isShowRefresh;

    public bool IsShowRefresh
    {
        get { return isShowRefresh; }
        set
        {
            if (isShowRefresh == value)
            {
                return;
            }
            isShowRefresh = value;

         
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowRefresh)));
        }
    }
    
    
    
    
    /// <summary>
    /// Starts at 1.0; the methods below assign only 1.0 or 0.2.
    /// </summary>
    double qrImageOpacity = 1.0;

    public double QrImageOpacity
    {
        get { return qrImageOpacity; }
        set
        {
            if (qrImageOpacity == value)
            {
                return;
            }
            qrImageOpacity = value;

         
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(QrImageOpacity)));
        }
    }
    
    
    /// <summary>
    /// Bindable link address with a fixed default; the setter compares text ordinally.
    /// </summary>
    string navigateUri = "http://www.downloads.example/download.html";
    public string NavigateUri
    {
        get => navigateUri;
        set
        {
            if (string.Equals(navigateUri, value, StringComparison.Ordinal))
            {
                return;
            }
            navigateUri = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(NavigateUri)));
        }
    }


    public ScanQrCodeStatusInfo()
    {

    }
   
    //不能访问服务器
    public void SetError()
    {
        // Hides the QR image and both overlays and shows IsShow404Image; QrImageOpacity keeps its
        // last value.
        this.IsShowQrCodeImage = false;
        this.IsShow404Image = true;
        this.IsShowComfirm = false;
        this.IsShowRefresh = false;
    }
    //已经连接 等待扫描 效果
    public void SetConected()
    {

        // Waiting state: the QR image alone at full opacity.
        this.IsShowQrCodeImage = true;
        this.IsShow404Image = false;
        this.IsShowComfirm = false;
        this.IsShowRefresh = false;
        this.QrImageOpacity = 1.0;
    }

    //已经扫描
    public void SetScanCode()
    {

        // Scanned state: the confirm overlay over the QR image dimmed to 0.2.
        this.IsShowQrCodeImage = true;
        this.IsShow404Image = false;
        this.IsShowComfirm = true;
        this.IsShowRefresh = false;
        this.QrImageOpacity = 0.2;
    }
    
    //刷新
    public void SetRefresh()
    {

        // Same 0.2 dimming as SetScanCode, but the refresh overlay replaces the confirm one.
        this.IsShowQrCodeImage = true;
        this.IsShow404Image = false;
        this.IsShowComfirm = false;
        this.IsShowRefresh = true;
        this.QrImageOpacity = 0.2;
    }
}
