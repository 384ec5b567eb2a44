/*
 * Node for a bindable device tree in which each node holds its parent, its children, a display
 * name and an optional DeviceModel. Every setter compares the new value with the old and raises
 * PropertyChanged only when it differs. Computed properties have no setters, so the setters they
 * depend on also raise their names: IsShowChecked drives HasCheckbox, Parent drives HasImage,
 * Device drives HasBackDevice and ImgSrc, and IsOpenBack drives ImgSrc. Without those extra
 * notifications, bound visibility and icons would keep stale values.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Caliburn.Micro;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor;

public class DeviceTreeListModel : PropertyChangedBase
{
    

    public bool IsGrouping
    {
        get { return _isGrouping; }
        set
        {
            if (_isGrouping == value) return;
            _isGrouping = value;
            OnPropertyChanged(nameof(IsGrouping));
        }
    }

    public bool IsMulti
    {
        get { return _isMulti; }
        set
        {
            if (_isMulti == value) return;
            _isMulti = value;
            OnPropertyChanged(nameof(IsMulti));
        }
    }

    public bool IsChecked
    {
        get { return _isChecked; }
        set
        {
            if (_isChecked == value) return;
            _isChecked = value;
            OnPropertyChanged(nameof(IsChecked));
        }
    }

    /// <summary>
    /// HasCheckbox is raised here as well because it is derived from this flag.
    /// </summary>
    public bool IsShowChecked
    {
        get { return _isShowChecked; }
        set
        {
            if (_isShowChecked == value) return;
            _isShowChecked = value;
            OnPropertyChanged(nameof(HasCheckbox));
            OnPropertyChanged(nameof(IsShowChecked));
        }
    }

    private bool _isGrouping;
    private bool _isMulti;
    private bool _isChecked;
    private bool _isShowChecked;

    
    /// <summary>
    /// 获取一个值，指示 checkBox 是否现实
    /// </summary>
    public Visibility HasCheckbox
    {
        get
        {
            if (IsShowChecked) return Visibility.Visible;
            return Visibility.Collapsed;
        }
    }

    /// <summary>
    /// 获取或设置节点的子节点。
    /// </summary>
    public BindableCollection<DeviceTreeListModel> Children
    {
        get { return _children; }
        set
        {
            if (Equals(_children, value)) return;
            _children = value;
            OnPropertyChanged(nameof(Children));
        }
    }

    /// <summary>
    /// 获取或设置当前节点的父节点。
    /// </summary>
    public DeviceTreeListModel Parent
    {
        get { return _parent; }
        set
        {
            if (Equals(_parent, value)) return;
            _parent = value;
            OnPropertyChanged(nameof(HasImage));
            OnPropertyChanged(nameof(Parent));
        }
    }

    /// <summary>
    /// 获取一个值，该值指示是否 显示图片。
    /// </summary>
    public Visibility HasImage
    {
        get
        {
            if (Parent == null) return Visibility.Collapsed;
            return Visibility.Visible;
        }
    }

    /// <summary>
    /// 获取一个值，该值指示该 节点是否为父节点。
    /// </summary>
    public bool IsParent
    {
        get { return _isParent; }
        set
        {
            if (_isParent == value) return;
            _isParent = value;
            OnPropertyChanged(nameof(IsParent));
        }
    }

    /// <summary>
    /// 获取或设置节点的显示名称。
    /// 注意: (的缩写的“显示名称”是“DisplayName”。)
    /// </summary>
    public string DisplayName
    {
        get { return _displayName; }
        set
        {
            if (string.Equals(_displayName, value, StringComparison.Ordinal)) return;
            _displayName = value;
            OnPropertyChanged(nameof(DisplayName));
        }
    }

    public DeviceModel Device
    {
        get { return _device; }
        set
        {
            if (Equals(_device, value)) return;
            _device = value;
            // Both dependent names are raised so the icon and the playback flag refresh whenever
            // the device object is swapped.
            OnPropertyChanged(nameof(HasBackDevice));
            OnPropertyChanged(nameof(ImgSrc));
            OnPropertyChanged(nameof(Device));
        }
    }

    /// <summary>
    /// 是否在回放
    /// </summary>
    public bool IsOpenBack
    {
        get => _isOpenBack;
        set
        {
            if (_isOpenBack == value) return;
            _isOpenBack = value;
            OnPropertyChanged(nameof(ImgSrc));
            OnPropertyChanged(nameof(IsOpenBack));
        }
    }
    /// <summary>
    /// 是否有回放
    /// </summary>
    public bool HasBackDevice
    {
        get
        {
            if (Device == null) return false;
            if (Device.BackDevice != null)
                return true;
            return false;
        }
    }
        public string ImgSrc
        {
            // Worked cases: IsOpenBack true gives the playback-camera icon. IsOpenBack false with
            // a device that has a BackDevice gives the same icon. A null device or one without
            // BackDevice gives the plain camera icon.
            get
            {
                if (IsOpenBack)
                {
                    return "pack://application:,,,/Resources/带回放摄像.png";
                }

                if (HasBackDevice)
                {
                    return "pack://application:,,,/Resources/带回放摄像.png";
                }

                return "pack://application:,,,/Resources/摄像.png";

            }
        }



    /// <summary>
    /// SourceType, Count, Start and ConTagVisibility are plain notifying values; nothing in this
    /// node reads them.
    /// </summary>
    public int SourceType
    {
        set
        {
            if (_sourceType == value) return;
            _sourceType = value;
            OnPropertyChanged(nameof(SourceType));
        }
        get { return _sourceType; }
    }

    public int Count
    {
        set
        {
            if (_count == value)
                return;
            _count = value;
            OnPropertyChanged(nameof(Count));
        }
        get { return _count; }
    }

    public int Start
    {
        set
        {
            if (_start == value)
                return;
            _start = value;
            OnPropertyChanged(nameof(Start));
        }
        get { return _start; }
    }
    public bool ConTagVisibility
    {
        set
        {
            if (_conTagVisibility == value) return;
            _conTagVisibility = value;
            OnPropertyChanged(nameof(ConTagVisibility));
        }
        get { return _conTagVisibility; }
    }

    private BindableCollection<DeviceTreeListModel> _children;
    private DeviceTreeListModel _parent;
    private bool _isParent;
    private string _displayName;
    private DeviceModel _device;
    private bool _isOpenBack;
    private int _sourceType;
    private int _count;
    private int _start;
    private bool _conTagVisibility;

    /// <summary>
    /// Wraps the name in PropertyChangedEventArgs for the base class overload, so the setters can
    /// pass just the name.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }
}
