/*
 * Hosts the real-time and history DICOM screens as two tabs under one Caliburn.Micro conductor,
 * with one active at a time. When the view is ready, the real-time tab is activated. Both tab
 * selection methods go through one helper, which updates the selection flag, raises change notices
 * for both tab flags and then activates the chosen screen. Loading a configuration by cathlab id
 * stores it and passes the same object to both child screens.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenbeNor.Domain.Dicom;

namespace CybeLix.RenbeNor.DicomModule
{
    public class DicomDataViewModel : Conductor<IScreen>
    {
        private readonly IDicomRepository _dicomRepository;
        private DicomConfig? _currentDicomConfig;
        private bool _isRealtimeTabSelected = true;

        public DicomDataViewModel(
            DicomRealtimeViewModel realtimeVM,
            DicomHistoryViewModel historyVM,
            IDicomRepository dicomRepository)
        {
            DisplayName = "DICOM 数据";
            RealtimeVM = realtimeVM;
            HistoryVM = historyVM;
            _dicomRepository = dicomRepository;
        }

        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);
            // The returned task is discarded, so OnViewReady returns before the real-time tab has
            // finished activating.
            _ = SelectRealtimeTabAsync();
        }

        public DicomRealtimeViewModel RealtimeVM { get; }
        public DicomHistoryViewModel HistoryVM { get; }

        public bool IsRealtimeTabSelected => _isRealtimeTabSelected;
        public bool IsHistoryTabSelected => !_isRealtimeTabSelected;

        public DicomConfig? CurrentDicomConfig
        {
            get => _currentDicomConfig;
            private set
            {
                if (Equals(_currentDicomConfig, value)) return;
                _currentDicomConfig = value;
                NotifyOfPropertyChange(() => CurrentDicomConfig);
            }
        }

        public async Task<bool> LoadDicomConfigAsync(int cathlabId)
        {
            var response = await _dicomRepository.GetDicomConfigAsync(cathlabId);
            // Only a response with this status code and non-null data updates the configuration.
            // Any other response returns false and leaves the stored configuration and both child
            // screens unchanged.
            if (response.StatusCode == "000000" && response.Data != null)
            {
                CurrentDicomConfig = response.Data;
                RealtimeVM.SetDicomConfig(CurrentDicomConfig);
                HistoryVM.SetDicomConfig(CurrentDicomConfig);
                return true;
            }
            return false;
        }

        public async Task SelectRealtimeTabAsync()
        {
            await ActivateTabAsync(RealtimeVM, isRealtimeSelected: true);
        }

        public async Task SelectHistoryTabAsync()
        {
            await ActivateTabAsync(HistoryVM, isRealtimeSelected: false);
        }

        private async Task ActivateTabAsync(IScreen item, bool isRealtimeSelected)
        {
            // Returns early when the requested tab is already flagged and active, so repeated
            // selections neither re-raise notices nor re-activate the screen.
            if (_isRealtimeTabSelected == isRealtimeSelected &&
                ReferenceEquals(ActiveItem, item))
                return;

            _isRealtimeTabSelected = isRealtimeSelected;
            NotifyOfPropertyChange(() => IsRealtimeTabSelected);
            NotifyOfPropertyChange(() => IsHistoryTabSelected);
            await ActivateItemAsync(item, CancellationToken.None);
        }
    }
}
