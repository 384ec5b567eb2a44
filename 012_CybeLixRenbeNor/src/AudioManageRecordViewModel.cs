/*
 * View model that lists audio operation records in a bound collection. Each activation makes one
 * repository request with the fixed arguments 1 and 30. If the response's StatusCode matches
 * "000000", the returned items replace Datas. Otherwise the previous list stays.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
	public class AudioManageRecordViewModel : BaseSignalManageModule
	{
		private readonly ISignalManageRepository _signalManageRepository;

		private BindableCollection<TrackCatheterEvent> _datas = new BindableCollection<TrackCatheterEvent>();
		public BindableCollection<TrackCatheterEvent> Datas
		{
			get => _datas;
			set
			{
				// BindableCollection does not override Equals, so this skips notification only
				// when the same instance is assigned again.
				if (Equals(_datas, value))
				{
					return;
				}

				_datas = value;
				NotifyOfPropertyChange(() => Datas);
			}
		}
		public override int Index => 3;

		public AudioManageRecordViewModel(ISignalManageRepository signalManageRepository)
		{
			_signalManageRepository = signalManageRepository;
			DisplayName = "音频操作记录";
		}

		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			var response = await _signalManageRepository.ListAudioRecordAsync(1, 30); 
			if (response.StatusCode == "000000")
			{
				// A new collection instance goes through the setter, so bindings receive a change
				// notification for the whole list.
				this.Datas = new BindableCollection<TrackCatheterEvent>(response.Data.Items);
			}
        }
	}
}
