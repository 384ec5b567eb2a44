/*
 * View model for a three-page guide: the constructor loads three packed image resources and
 * selects the first, and NextImage advances SelectedGuideIndex one step per call. When a step
 * lands on the last image, NextImage switches BtnContent to the final caption. A call made while
 * the last image is shown runs CloseAction and then closes the screen instead of advancing. Each
 * property setter raises change notification only when the value actually changes.
 */
using AutoMapper;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Xaml;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    public class GuideViewModel : Screen
    {
        private List<BitmapImage> guideImages;
        private Action closeAction;
        private int selectedGuideIndex = -1;
        private string btnContent = "下一步";

        public List<BitmapImage> GuideImages
        {
            get => guideImages;
            set
            {
                if (Equals(guideImages, value))
                {
                    return;
                }
                guideImages = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(GuideImages)));
            }
        }
        public int SelectedGuideIndex
        {
            get => selectedGuideIndex;
            set
            {
                if (selectedGuideIndex == value) return;
                selectedGuideIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedGuideIndex)));
            }
        }

        public string BtnContent
        {
            get => btnContent;
            set
            {
                if (string.Equals(btnContent, value)) return;
                btnContent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BtnContent)));
            }
        }

        public Action CloseAction
        {
            get => closeAction;
            set
            {
                if (Equals(closeAction, value))
                {
                    return;
                }
                closeAction = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CloseAction)));
            }
        }

        public GuideViewModel()
        {
            GuideImages = new List<BitmapImage>
            {
                new BitmapImage(new Uri("pack://application:,,,/Resources/NewImages/guide1.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/NewImages/guide2.png")),
                new BitmapImage(new Uri("pack://application:,,,/Resources/NewImages/guide3.png"))
            };
            SelectedGuideIndex = 0;
        }

        public async Task NextImage()
        {
            // With three images, index 0 moves to 1. At 1 the next index, 2, is the last, so the
            // caption changes and the index becomes 2. At 2 the next index, 3, reaches Count, so
            // the guide closes without incrementing.
            if (SelectedGuideIndex + 1 == GuideImages.Count - 1)
            {
                BtnContent = "值得开启";
            }
            else if (SelectedGuideIndex+1 >= GuideImages.Count)
            {
                CloseAction?.Invoke();
                await this.TryCloseAsync();
                return;
            }
            SelectedGuideIndex++;
        }
    }
}
