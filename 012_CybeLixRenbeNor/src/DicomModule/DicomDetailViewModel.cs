/*
 * Shows one DICOM image from a supplied list in an embedded WebView2, next to the selected image's
 * patient fields and a collapsible list panel. The constructor picks the starting image, fills the
 * patient fields and builds the viewer URL. When the view loads, the browser control is found and
 * initialised, and the initialisation handler navigates to whatever URL is current. Later
 * selections refresh the fields, rebuild the URL and navigate directly. The URL targets a viewer
 * page on the configured DICOM server, or a fixed default page when the configuration or study id
 * is missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using Caliburn.Micro;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using CybeLix.CustomCtlLibrary;
using CybeLix.RenbeNor.DicomModule.Models;
using RenbeNor.Domain.Dicom;

namespace CybeLix.RenbeNor.DicomModule
{
    public class DicomDetailViewModel : Screen
    {
        private readonly List<DicomImageModel> _images;
        private readonly DicomConfig? _dicomConfig;
        private WebView2? _webView;

        private DicomImageModel _selectedImage;
        private string _patientName;
        private string _patientId;
        private string _patientGender;
        private string _examTime;
        private string _dicomUrl;
        private bool _isListPanelExpanded = true;

        public DicomDetailViewModel(List<DicomImageModel> images, int initialIndex = 0, DicomConfig? dicomConfig = null, DicomSourceType sourceType = DicomSourceType.Realtime)
        {
            // A null or empty list is rejected here. Together with the setter's refusal of null,
            // this keeps SelectedImage non-null.
            if (images == null || images.Count == 0)
                throw new ArgumentNullException(nameof(images));

            _images = images;
            _dicomConfig = dicomConfig;
            SourceType = sourceType;
            DisplayName = "DICOM 详情";

            ImageList = new ObservableCollection<DicomImageModel>(images);

            // Clamping keeps the starting index in range: with three images, 5 selects index 2 and
            // -1 selects index 0.
            int safeIndex = Math.Clamp(initialIndex, 0, images.Count - 1);
            _selectedImage = images[safeIndex];
            UpdatePatientInfo(_selectedImage);
            // There is no navigation here because the browser does not exist yet; the
            // initialisation handler later navigates to this URL.
            DicomUrl = BuildDicomUrl(_selectedImage);
        }

        public DicomSourceType SourceType { get; }

        /// <summary>
        /// 列表面板标题，按来源类型显示不同文案
        /// </summary>
        public string ListTitle => SourceType switch
        {
            DicomSourceType.Realtime => "实时数据列表",
            DicomSourceType.History => "序列列表",
            _ => "序列列表"
        };

        /// <summary>
        /// Both Visibility properties are computed from this flag, so the setter raises their
        /// notices too, or the panels would not refresh.
        /// </summary>
        public bool IsListPanelExpanded
        {
            get => _isListPanelExpanded;
            set
            {
                if (_isListPanelExpanded == value) return;
                _isListPanelExpanded = value;
                NotifyOfPropertyChange(() => IsListPanelExpanded);
                NotifyOfPropertyChange(() => IsListPanelVisible);
                NotifyOfPropertyChange(() => IsCollapsedPanelVisible);
            }
        }

        /// <summary>
        /// The two visibilities are always opposite, so either the expanded panel or the collapsed
        /// panel shows, never both.
        /// </summary>
        public Visibility IsListPanelVisible => IsListPanelExpanded ? Visibility.Visible : Visibility.Collapsed;
        public Visibility IsCollapsedPanelVisible => IsListPanelExpanded ? Visibility.Collapsed : Visibility.Visible;

        public void ToggleListPanel()
        {
            IsListPanelExpanded = !IsListPanelExpanded;
        }

        public ObservableCollection<DicomImageModel> ImageList { get; }

        public DicomImageModel SelectedImage
        {
            get => _selectedImage;
            set
            {
                if (Equals(_selectedImage, value)) return;
                // A null selection is ignored, so the view keeps showing the last selected image.
                if (value == null || ReferenceEquals(value, _selectedImage)) return;

                _selectedImage = value;
                NotifyOfPropertyChange(() => SelectedImage);
                UpdatePatientInfo(value);
                DicomUrl = BuildDicomUrl(value);
                NavigateWebView(DicomUrl);
            }
        }

        public string PatientName
        {
            get => _patientName;
            set
            {
                // The ordinal comparison suppresses a change notice when identical text is
                // assigned again. The other text properties work the same way.
                if (string.Equals(_patientName, value, StringComparison.Ordinal)) return;
                _patientName = value;
                NotifyOfPropertyChange(() => PatientName);
            }
        }

        public string PatientId
        {
            get => _patientId;
            set
            {
                if (string.Equals(_patientId, value, StringComparison.Ordinal)) return;
                _patientId = value;
                NotifyOfPropertyChange(() => PatientId);
            }
        }

        public string PatientGender
        {
            get => _patientGender;
            set
            {
                if (string.Equals(_patientGender, value, StringComparison.Ordinal)) return;
                _patientGender = value;
                NotifyOfPropertyChange(() => PatientGender);
            }
        }

        public string ExamTime
        {
            get => _examTime;
            set
            {
                if (string.Equals(_examTime, value, StringComparison.Ordinal)) return;
                _examTime = value;
                NotifyOfPropertyChange(() => ExamTime);
            }
        }

        public string DicomUrl
        {
            get => _dicomUrl;
            set
            {
                if (string.Equals(_dicomUrl, value, StringComparison.Ordinal)) return;
                _dicomUrl = value;
                NotifyOfPropertyChange(() => DicomUrl);
            }
        }

        private void UpdatePatientInfo(DicomImageModel image)
        {
            PatientName = image.PatientName;
            PatientId = image.PatientId;
            PatientGender = image.PatientGender;
            // Uses a fixed year-month-day pattern with a 24-hour clock and seconds.
            ExamTime = image.ExamTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private string BuildDicomUrl(DicomImageModel image)
        {
            // 优先使用 DICOM 服务器 HTTP 查看端点（viewer.html）
            if (_dicomConfig != null &&
                !string.IsNullOrEmpty(_dicomConfig.Endpoint) &&
                !string.IsNullOrEmpty(image.StudyInstanceUid))
            {
                string host = _dicomConfig.Endpoint;
                int port = _dicomConfig.Port;

                if (host.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    host = host.Substring(7);
                else if (host.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    host = host.Substring(8);

                string baseUrl = $"http://{host}:{port}";
                string studyUid = image.StudyInstanceUid;
                // A missing series id becomes an empty seriesUid parameter, so the URL still names
                // the study.
                string seriesUid = image.SeriesInstanceUid ?? "";
                return $"{baseUrl}/viewer.html?studyUid={studyUid}&seriesUid={seriesUid}";
            }

            // 回退到默认 URL
            return "https://www.portal.example";
        }

        private void NavigateWebView(string url)
        {
            // Does nothing until the browser core exists, so a selection made before
            // initialisation only updates DicomUrl.
            if (_webView != null && _webView.CoreWebView2 != null)
                _webView.CoreWebView2.Navigate(url);
        }

        /// <summary>
        /// This is async void, so its awaits finish after the framework's load handling has
        /// returned. The environment uses the configured cache folder. The completion handler is
        /// attached before EnsureCoreWebView2Async so it receives the completion event.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            if (view is DicomDetailView detailView)
            {
                // The control is found by its XAML name. If no control matches, no browser is set
                // up and no navigation happens.
                _webView = detailView.FindName("dicomWebBrowser") as WebView2;
                if (_webView != null)
                {
                    try
                    {
                        var env = await CoreWebView2Environment.CreateAsync(null, ConfigPath.WebViewCachePublicPath);
                        _webView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
                        await _webView.EnsureCoreWebView2Async(env);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void WebView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            // Navigates to the URL that is current on completion, which includes any selection
            // made during initialisation. It then turns off the context menu, developer tools and
            // zoom controls.
            if (_webView != null && _webView.CoreWebView2 != null)
            {
                _webView.CoreWebView2.Navigate(DicomUrl);
                _webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                _webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
                _webView.CoreWebView2.Settings.IsZoomControlEnabled = false;
            }
        }
    }
}
