/*
 * WPF code-behind for the voice call-back window, a CustomWindow whose constructor only loads its
 * XAML layout.
 */
using Caliburn.Micro;
using RenbeNor;
using TIM;
using System.Windows;
using System.Windows.Controls;
using RenbeNor.Domain;
using CybeLix.CustomCtlLibrary;
using System.Timers;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// VoiceCallBackView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceCallBackView : CustomWindow
    {
        public VoiceCallBackView()
        {
            InitializeComponent();
        }

    }
}
