/*
 * Holds the layout and animation state of one material item as a Caliburn Micro Screen: its id,
 * position, size, page index, selection, size ratio and animation type. Each property setter
 * stores the value and raises PropertyChanged only when the value actually changes, so bound views
 * follow the model without redundant updates. BeginAnimation is a virtual no-op here;
 * HikRealplayMaterialViewModel overrides it to forward the stored AnimationType to its view.
 */
using Caliburn.Micro;
using Albevan.FFMPEG;

using FFmpeg.AutoGen.Abstractions;
using Albevan.HCNetSDK;
using Serilog;
using Albevan.Abp.HCNetSDK;
using static Albevan.HCNetSDK.PlayCtrlSDK;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using RenbeNor.Domain;
using System.ComponentModel;
namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 素材布局相关的属性和方法（坐标系的属性，素材动画属性，素材选择）
    /// </summary>
    public class BaseMaterialViewModel : Screen
    {

        private int id;
        public int Id
        {
            get => id;
            set
            {
                // Returning early on an equal value means bindings get no redundant change
                // notification; every other property in this class uses the same guard.
                if (id == value) return;
                id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        private double width;

        public double Width
        {
            get => width;
            set
            {
                if (width == value) return;
                width = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Width)));
            }
        }

        private double height;

        public double Height
        {
            get => height;
            set
            {
                if (height == value) return;
                height = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Height)));
            }
        }

        private double x;

        public double X
        {
            get => x;
            set
            {
                if (x == value) return;
                x = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(X)));
            }
        }

        private double y;

        public double Y
        {
            get => y;
            set
            {
                if (y == value) return;
                y = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Y)));
            }
        }

        private int currentPIndex;

        public int CurrentPIndex
        {
            get => currentPIndex;
            set
            {
                if (currentPIndex == value) return;
                currentPIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentPIndex)));
            }
        }

        private AnimationType animationType;

        public AnimationType AnimationType
        {
            get => animationType;
            set
            {
                if (animationType == value) return;
                animationType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AnimationType)));
            }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        #region 大小和比率的关系

        /// <summary>
        /// Starts at -1 rather than 0. As with the other setters, assigning the value it already
        /// holds raises nothing.
        /// </summary>
        private double sizeRatio = -1;
        public double SizeRatio
        {
            get => sizeRatio;
            set
            {
                if (sizeRatio == value) return;
                sizeRatio = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SizeRatio)));
            }
        }

        #endregion


        /// <summary>
        /// 依据当前动画类型、是否重新播放动画，选择是否重播图元动画（如果正在播放时，flag为false则不重播）
        /// </summary>
        public virtual void BeginAnimation(bool flag) { }

        /// <summary>
        /// Goes through the property setters in the order X, Y, Width, Height, so each changed
        /// value raises its own PropertyChanged and unchanged ones raise none; moving only X from
        /// 10 to 20 yields exactly one notification.
        /// </summary>
        public void UpdataLocaiton(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }


    }
}
