/*
 * Bindable counterpart of the domain SceneLayout: it holds a layout cell's relative position and
 * size, animation, index in its group, device and selection state, and raises PropertyChanged only
 * when a setter receives a different value. One constructor copies a SceneLayout and derives a
 * display name for the device; the AutoMapper profile maps between the two types in both
 * directions.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using CybeLix;
using CybeLix.RenbeNor;
using System.ComponentModel;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
	public class SceneLayoutEx : INotifyPropertyChanged
	{
		/// <summary>
		/// 左边相对位置
		/// </summary>
		private double _left;
		/// <summary>
		/// 顶部相对位置
		/// </summary>
		private double _top;
		/// <summary>
		/// 宽度相对大小
		/// </summary>
		private double _width;
		/// <summary>
		/// 高度相对大小
		/// </summary>
		private double _height;
		/// <summary>
		/// 动画类型
		/// </summary>
		private int _animation;
		/// <summary>
		/// 组内序号
		/// </summary>
		private int _pIndex;

		/// <summary>
		/// Nullable, so a cell may have no device assigned.
		/// </summary>
		private int? _deviceId;

		private string _deviceName;
		/// <summary>
		/// 选中
		/// </summary>
		private bool _isSelected;
		/// <summary>
		/// 边框尺寸大小比例(-1.0:自定义 16:9=16.0/9=1.7777 4:3=4.0/3=1.3333 1:1=1.0)
		/// </summary>
		private double _sizeRatio = -1;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// 左边相对位置
		/// </summary>
		public double Left
		{
			get => _left;
			set
			{
				// Doubles compare exactly, so any different value, however small the difference,
				// raises a notification.
				if (_left == value)
				{
					return;
				}

				_left = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Left)));
			}
		}
		/// <summary>
		/// 顶部相对位置
		/// </summary>
		public double Top
		{
			get => _top;
			set
			{
				if (_top == value)
				{
					return;
				}

				_top = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Top)));
			}
		}
		/// <summary>
		/// 宽度相对大小
		/// </summary>
		public double Width
		{
			get => _width;
			set
			{
				if (_width == value)
				{
					return;
				}

				_width = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Width)));
			}
		}
		/// <summary>
		/// 高度相对大小
		/// </summary>
		public double Height
		{
			get => _height;
			set
			{
				if (_height == value)
				{
					return;
				}

				_height = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Height)));
			}
		}
		/// <summary>
		/// 动画类型
		/// </summary>
		public int Animation
		{
			get => _animation;
			set
			{
				if (_animation == value)
				{
					return;
				}

				_animation = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Animation)));
			}
		}
		/// <summary>
		/// 组内序号
		/// </summary>
		public int PIndex
		{
			get => _pIndex;
			set
			{
				if (_pIndex == value)
				{
					return;
				}

				_pIndex = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(PIndex)));
			}
		}

		public int? DeviceId
		{
			get => _deviceId;
			set
			{
				if (_deviceId == value)
				{
					return;
				}

				_deviceId = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeviceId)));
			}
		}

		public string DeviceName
		{
			get => _deviceName;
			set
			{
				if (string.Equals(_deviceName, value))
					return;

				_deviceName = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeviceName)));
			}
		}

		/// <summary>
		/// 选中
		/// </summary>
		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (_isSelected == value)
				{
					return;
				}

				_isSelected = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
			}
		}
		/// <summary>
		/// 边框尺寸大小比例(-1.0:自定义 16:9=16.0/9=1.7777 4:3=4.0/3=1.3333 1:1=1.0)
		/// </summary>
		public double SizeRatio
		{
			get
			{
				return _sizeRatio;
			}
			set
			{
				if (_sizeRatio == value)
				{
					return;
				}

				_sizeRatio = value;

				OnPropertyChanged(new PropertyChangedEventArgs(nameof(SizeRatio)));
			}
		}

		/// <summary>
		/// Parameterless constructor leaves all values at their defaults, with SizeRatio at -1.
		/// </summary>
		public SceneLayoutEx()
		{
		}

		/// <summary>
		/// Copies the layout field by field through the setters; no handler can be attached yet, so
		/// the raised events reach no one. IsSelected and SizeRatio keep their defaults.
		/// </summary>
		public SceneLayoutEx(SceneLayout sceneLayout)
		{
			Left = sceneLayout.Left;
			Top = sceneLayout.Top;
			Width = sceneLayout.Width;
			Height = sceneLayout.Height;
			Animation = sceneLayout.Animation;
			PIndex = sceneLayout.PIndex;
			DeviceId = sceneLayout.DeviceId;
			// The device's name is used when Device is loaded; otherwise DeviceId as text, e.g. 42
			// gives "42", and a null DeviceId gives an empty string.
			DeviceName = sceneLayout.Device?.DeviceName ?? sceneLayout.DeviceId.ToString();
		}

		/// <summary>
		/// Raises PropertyChanged with the given arguments; does nothing when no handler is
		/// attached.
		/// </summary>
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			PropertyChanged?.Invoke(this, eventArgs);
		}
	}

	/// <summary>
	/// AutoMapper profile mapping SceneLayout to SceneLayoutEx and back by matching member names.
	/// </summary>
	public class SceneLayoutExProfile : AutoMapper.Profile
	{
		public SceneLayoutExProfile()
		{
			CreateMap<SceneLayout, SceneLayoutEx>().ReverseMap();
		}
	}
}
