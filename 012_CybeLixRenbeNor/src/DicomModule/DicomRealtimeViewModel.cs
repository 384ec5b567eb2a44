/*
 * Drives the real-time DICOM screen: once a DicomConfig has been supplied through SetDicomConfig,
 * each activation fetches the current studies from IDicomRepository and replaces RealtimeImages
 * with them. Every study is mapped to a DicomImageModel with placeholder fallbacks, and choosing
 * one opens a DicomDetailViewModel window over a snapshot of the whole list. IsLoading and
 * NoDataVisibility are kept in step with each load, and failures are shown as toast messages
 * through the event aggregator.
 */
using Caliburn.Micro;
using RenbeNor.Domain.Dicom;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CybeLix.RenbeNor.DicomModule.Models;

namespace CybeLix.RenbeNor.DicomModule
{
    public class DicomRealtimeViewModel : Screen
    {
        private readonly IWindowManager _windowManager;
        private readonly IDicomRepository _dicomRepository;
        private readonly IEventAggregator _eventAggregator;
        private DicomConfig? _dicomConfig;
        private Visibility _noDataVisibility = Visibility.Collapsed;
        private bool _isLoading;
        /// <summary>
        /// Stays true until an activation happens while a configuration is set, so activations
        /// before SetDicomConfig load nothing.
        /// </summary>
        private bool _isFirstActivate = true;

        public DicomRealtimeViewModel(IWindowManager windowManager, IDicomRepository dicomRepository, IEventAggregator eventAggregator)
        {
            _windowManager = windowManager;
            _dicomRepository = dicomRepository;
            DisplayName = "实时数据";
            RealtimeImages = new System.Collections.ObjectModel.ObservableCollection<DicomImageModel>();
            _eventAggregator = eventAggregator;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // After the first successful activation, the else branch makes every later activation
            // reload too, and that load returns early if the configuration is null.
            if (_isFirstActivate && _dicomConfig != null)
            {
                _isFirstActivate = false;
                await LoadRealtimeDataAsync();
            }
            else if (!_isFirstActivate)
            {
                // 每次激活页面都重新加载数据，确保刷新
                await LoadRealtimeDataAsync();
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<DicomImageModel> RealtimeImages { get; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                {
                    return;
                }
                _isLoading = value;
                NotifyOfPropertyChange(() => IsLoading);
            }
        }

        public Visibility NoDataVisibility
        {
            get => _noDataVisibility;
            set
            {
                if (_noDataVisibility == value)
                {
                    return;
                }
                _noDataVisibility = value;
                NotifyOfPropertyChange(() => NoDataVisibility);
            }
        }

        public void SetDicomConfig(DicomConfig config)
        {
            _dicomConfig = config;
        }

        public async Task LoadRealtimeDataAsync()
        {
            if (_dicomConfig == null) return;
            IsLoading = true;

            try
            {
                var realtimeData = await _dicomRepository.GetDicomRealtimeAsync(_dicomConfig);
                // The old items are removed only once the new data has arrived, so a failed
                // request leaves the previous images on screen.
                RealtimeImages.Clear();
                foreach (var study in realtimeData)
                {
                    RealtimeImages.Add(MapToDicomImageModel(study));
                }
                NoDataVisibility = RealtimeImages.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"加载实时DICOM数据失败: {ex.Message}"));
                // After a failure, the no-data notice appears only if nothing from an earlier load
                // is still listed.
                NoDataVisibility = RealtimeImages.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            finally
            {
                IsLoading = false;
            }
        }

        private DicomImageModel MapToDicomImageModel(DicomRealtimeStudy study)
        {
            // Id reuses the study UID; gender is left empty and ExamTime is the moment of mapping,
            // because the real-time study supplies neither.
            return new DicomImageModel
            {
                Id = study.StudyInstanceUid,
                StudyInstanceUid = study.StudyInstanceUid,
                SeriesInstanceUid = study.SeriesInstanceUid,
                SeriesNumber = study.SeriesNumber,
                PatientName = study.PatientName,
                PatientId = study.PatientId,
                PatientGender = "",
                ExamTime = DateTime.Now,
                ThumbnailPath = study.Thumbnail ?? "pack://application:,,,/RenbeNor;component/Resources/DicomPlaceholder.png",
                ImagePath = study.Thumbnail ?? "pack://application:,,,/RenbeNor;component/Resources/DicomPlaceholder.png",
                Description = study.SeriesDescription ?? study.Modality,
                ExamType = study.Modality
            };
        }

        public async Task OpenRealtimeDicomDetail(DicomImageModel image)
        {
            if (image == null) return;

            // The detail window receives a copy of the list and the clicked item's position, found
            // by IndexOf and -1 if absent, tagged as a real-time source.
            var allItems = RealtimeImages.ToList();
            int index = allItems.IndexOf(image);

            var viewModel = new DicomDetailViewModel(allItems, index, _dicomConfig!, DicomSourceType.Realtime);
            await _windowManager.ShowWindowAsync(viewModel);
        }
    }
}
