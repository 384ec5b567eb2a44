/*
 * Shows signal operation records as the third tab (Index 2) of the signal-management modules. Each
 * activation requests page 1 with 30 items from the signal-manage repository. On status "000000"
 * Datas is replaced with that page's Items; any other status keeps the rows already shown.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 授权管理-授权记录
    /// </summary>
    public class AuthorizationManageRecordViewModel : BaseSignalManageModule
    {
        private readonly ISignalManageRepository _signalManageRepository;
        BindableCollection<TrackDeviceEvent> _datas = new BindableCollection<TrackDeviceEvent>();
        public BindableCollection<TrackDeviceEvent> Datas
        {
            get { return _datas; }
            set
            {
                if (object.Equals(_datas, value))
                {
                    return;
                }
                _datas = value;
                NotifyOfPropertyChange(nameof(Datas));
            }
        }

        public override int Index => 2;
        public AuthorizationManageRecordViewModel(ISignalManageRepository signalManageRepository)
        {
            _signalManageRepository = signalManageRepository;
            DisplayName = "信号操作记录";
        }
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Only the first 30 records are fetched, and re-activating the tab fetches them again.
            var response = await _signalManageRepository.ListSignalRecordAsync(1, 30);
            if (response.StatusCode == "000000")
            {
                Datas = new BindableCollection<TrackDeviceEvent>(response.Data.Items);
            }
        }
    }
}
