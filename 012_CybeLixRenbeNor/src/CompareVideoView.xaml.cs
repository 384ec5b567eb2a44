/*
 * Code-behind for a window built on the custom window base class; the constructor only loads its
 * XAML.
 */
using Autofac;
using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// CompareVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class CompareVideoView : CustomWindow
    {
        public CompareVideoView()
        {
            InitializeComponent();
        }
    }
}
