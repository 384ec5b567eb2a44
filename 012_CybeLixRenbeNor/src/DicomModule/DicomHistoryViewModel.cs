/*
 * Drives the past-examinations screen: it pages exam summaries out of IDicomRepository into
 * HistoryExams, filtered by patient id, patient name and study date, and lets the user drill into
 * one exam. Selecting an exam loads that exam's series into CurrentExamImages and switches the
 * view to the detail state, and clearing the selection switches it back. A DicomConfig must be
 * supplied through SetDicomConfig before any load does anything. The paging fields _currentPage
 * and _hasMoreData are shared by the first-page load and the load-more path, and repository
 * failures are reported as toast messages through the event aggregator.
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
    public class DicomHistoryViewModel : Screen
    {
        private readonly IWindowManager _windowManager;
        private readonly IDicomRepository _dicomRepository;
        private readonly IEventAggregator _eventAggregator;
        private DicomConfig? _dicomConfig;
        private Visibility _noDataVisibility = Visibility.Collapsed;
        private DicomExamModel? _selectedExam;
        private string? _searchPatientId;
        private string? _searchPatientName;
        private DateTime? _searchStudyDate;
        private bool _isLoading;
        /// <summary>
        /// Counts selection changes so that a series request that finishes after the user has
        /// picked another exam can tell it is stale.
        /// </summary>
        private int _examSelectionVersion;
        private int _currentPage = 1;
        private const int PAGE_SIZE = 20;
        /// <summary>
        /// Starts true and is recomputed from TotalPages after each page; LoadMoreHistory returns
        /// at once while it is false.
        /// </summary>
        private bool _hasMoreData = true;

        public DicomHistoryViewModel(IWindowManager windowManager, IDicomRepository dicomRepository, IEventAggregator eventAggregator)
        {
            _windowManager = windowManager;
            _dicomRepository = dicomRepository;
            DisplayName = "其他手术";
            HistoryExams = new System.Collections.ObjectModel.ObservableCollection<DicomExamModel>();
            CurrentExamImages = new System.Collections.ObjectModel.ObservableCollection<DicomImageModel>();
            _eventAggregator = eventAggregator;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // With an exam open, the list is not reloaded, so returning to this screen keeps the
            // detail view and its images.
            if (!IsExamDetailVisible)
            {
                await LoadHistoryDataAsync();
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<DicomExamModel> HistoryExams { get; }

        public System.Collections.ObjectModel.ObservableCollection<DicomImageModel> CurrentExamImages { get; }

        public DicomExamModel? SelectedExam
        {
            get => _selectedExam;
            set
            {
                if (Equals(_selectedExam, value))
                {
                    return;
                }
                _selectedExam = value;
                // Bumped before notifying, so any series load still in flight for the previous
                // exam sees a new version and drops its results.
                _examSelectionVersion++;
                NotifyOfPropertyChange(() => SelectedExam);
                NotifyOfPropertyChange(() => IsExamDetailVisible);
                
                if (value != null)
                {
                    // Started without awaiting, so the setter returns at once; failures are
                    // handled inside OpenHistoryExamAsync, and setting null only changes the view
                    // state.
                    OpenHistoryExamAsync(value);
                }
            }
        }

        private async Task OpenHistoryExamAsync(DicomExamModel exam)
        {
            CurrentExamImages.Clear();
            // The version is captured after the setter has already incremented it, so it matches
            // only while this exam stays selected.
            var version = _examSelectionVersion;

            if (_dicomConfig != null && !string.IsNullOrEmpty(exam.Id))
            {
                try
                {
                    var series = await _dicomRepository.GetDicomSeriesAsync(_dicomConfig, exam.Id);
                    // Example: select exam A (version 1), then exam B (version 2) before A's
                    // series arrive; A's call sees 1 != 2 and returns without adding anything.
                    if (version != _examSelectionVersion)
                    {
                        return;
                    }
                    foreach (var s in series)
                    {
                        CurrentExamImages.Add(MapSeriesToDicomImageModel(s, exam));
                    }
                }
                catch (Exception ex)
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"加载序列数据失败: {ex.Message}"));
                }
            }
        }

        public bool IsExamDetailVisible => SelectedExam != null;

        public string? SearchPatientId
        {
            get => _searchPatientId;
            set
            {
                if (string.Equals(_searchPatientId, value, StringComparison.Ordinal))
                {
                    return;
                }
                _searchPatientId = value;
                NotifyOfPropertyChange(() => SearchPatientId);
            }
        }

        public string? SearchPatientName
        {
            get => _searchPatientName;
            set
            {
                if (string.Equals(_searchPatientName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _searchPatientName = value;
                NotifyOfPropertyChange(() => SearchPatientName);
            }
        }

        public DateTime? SearchStudyDate
        {
            get => _searchStudyDate;
            set
            {
                if (_searchStudyDate == value)
                {
                    return;
                }
                _searchStudyDate = value;
                NotifyOfPropertyChange(() => SearchStudyDate);
            }
        }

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

        public async Task LoadHistoryDataAsync()
        {
            // Without a configuration nothing is requested and the current list and flags stay as
            // they are.
            if (_dicomConfig == null) return;

            // Every call restarts paging from page 1, which is how a new search replaces the
            // previous results.
            _currentPage = 1;
            _hasMoreData = true;
            IsLoading = true;

            try
            {
                // The date filter is sent as yyyy-MM-dd text, or null when no date is chosen.
                var dateStr = _searchStudyDate?.ToString("yyyy-MM-dd");
                var response = await _dicomRepository.GetDicomHistoryAsync(_dicomConfig, _currentPage, PAGE_SIZE, _searchPatientId, _searchPatientName, null, null, dateStr);
                
                // The old rows are removed only after the response arrives, so they stay visible
                // during the request; on an exception the list is left untouched.
                HistoryExams.Clear();
                if (response != null && response.Items != null)
                {
                    foreach (var study in response.Items)
                    {
                        HistoryExams.Add(MapToDicomExamModel(study));
                    }
                    // Example: with TotalPages 3, page 1 leaves more data; after two load-more
                    // calls page 3 is reached and 3 < 3 turns loading off.
                    _hasMoreData = _currentPage < response.TotalPages;
                    NoDataVisibility = HistoryExams.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    NoDataVisibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"加载过往DICOM数据失败: {ex.Message}"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async Task LoadMoreHistory()
        {
            // Also returns when the last page was reached, so repeated scroll triggers do not
            // request past TotalPages.
            if (_dicomConfig == null || !_hasMoreData) return;
            IsLoading = true;

            try
            {
                // The page is advanced before the request so the query asks for the next page; the
                // catch below steps it back.
                _currentPage++;
                var dateStr = _searchStudyDate?.ToString("yyyy-MM-dd");
                var response = await _dicomRepository.GetDicomHistoryAsync(_dicomConfig, _currentPage, PAGE_SIZE, _searchPatientId, _searchPatientName, null, null, dateStr);
                if (response != null && response.Items != null)
                {
                    foreach (var study in response.Items)
                    {
                        HistoryExams.Add(MapToDicomExamModel(study));
                    }
                    _hasMoreData = _currentPage < response.TotalPages;
                }
                else
                {
                    // A missing response or item list is treated as the end of the data.
                    _hasMoreData = false;
                }
            }
            catch (Exception ex)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"加载更多数据失败: {ex.Message}"));
                // Undoing the increment makes the next attempt request the same page again instead
                // of skipping it.
                _currentPage--;
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async Task OpenHistoryDicomDetail(DicomImageModel image)
        {
            if (image == null) return;

            // The detail window gets a snapshot of the current series so it can step between them;
            // the index comes from IndexOf on that snapshot, and an image not found there yields
            // -1.
            var allItems = CurrentExamImages.ToList();
            int index = allItems.IndexOf(image);

            var viewModel = new DicomDetailViewModel(allItems, index, _dicomConfig!, DicomSourceType.History);
            await _windowManager.ShowWindowAsync(viewModel);
        }

        public async Task BackToHistoryList()
        {
            // Clearing the selection bumps the version, so a series load still running for the
            // closed exam discards its results.
            SelectedExam = null;
            CurrentExamImages.Clear();
        }

        public async Task Search()
        {
            await LoadHistoryDataAsync();
        }

        public async Task ClearSearch()
        {
            // The three filters are reset before reloading, so the reload queries page 1 with no
            // filters.
            SearchPatientId = null;
            SearchPatientName = null;
            SearchStudyDate = null;
            await LoadHistoryDataAsync();
        }

        /// <summary>
        /// Maps a repository study to an exam row carrying one placeholder image whose series UID
        /// is empty; the real series are fetched only when the exam is opened.
        /// </summary>
        private DicomExamModel MapToDicomExamModel(DicomStudy study)
        {
            var exam = new DicomExamModel
            {
                Id = study.StudyInstanceUid,
                PatientName = study.PatientName,
                PatientId = study.PatientId,
                PatientGender = study.PatientSex,
                ExamType = study.Modality
            };
            
            // The study date is parsed leniently first, then as an eight-digit yyyyMMdd string; if
            // both fail ExamDate keeps default(DateTime).
            if (DateTime.TryParse(study.StudyDate, out var date))
            {
                exam.ExamDate = date;
            }
            else if (!string.IsNullOrEmpty(study.StudyDate) && study.StudyDate.Length == 8 && 
                     DateTime.TryParseExact(study.StudyDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var parsedDate))
            {
                exam.ExamDate = parsedDate;
            }

            var image = new DicomImageModel
            {
                Id = study.StudyInstanceUid,
                StudyInstanceUid = study.StudyInstanceUid,
                SeriesInstanceUid = "",
                PatientName = study.PatientName,
                PatientId = study.PatientId,
                PatientGender = study.PatientSex,
                ExamTime = exam.ExamDate,
                ThumbnailPath = "pack://application:,,,/RenbeNor;component/Resources/DicomPlaceholder.png",
                ImagePath = "pack://application:,,,/RenbeNor;component/Resources/DicomPlaceholder.png",
                Description = study.StudyDescription ?? study.Modality,
                ExamType = study.Modality
            };
            
            exam.Images.Add(image);
            return exam;
        }

        private DicomImageModel MapSeriesToDicomImageModel(DicomSeries series, DicomExamModel exam)
        {
            // Patient fields and exam time come from the selected exam rather than the series; a
            // missing thumbnail falls back to the packaged placeholder for both paths, and a
            // missing modality falls back to the exam's type.
            return new DicomImageModel
            {
                Id = series.SeriesInstanceUid,
                StudyInstanceUid = exam.Id,
                SeriesInstanceUid = series.SeriesInstanceUid,
                SeriesNumber = series.SeriesNumber,
                PatientName = exam.PatientName,
                PatientId = exam.PatientId,
                PatientGender = exam.PatientGender,
                ExamTime = exam.ExamDate,
                ThumbnailPath = series.Thumbnail ?? "pack://application:,,,/RenbeNor;component/Resources/DicomPlaceholder.png",
                ImagePath = series.Thumbnail ?? "pack://application:,,,/RenbeNor;component/Resources/DicomPlaceholder.png",
                Description = series.SeriesDescription ?? series.Modality,
                ExamType = series.Modality ?? exam.ExamType
            };
        }
    }
}
