/*
 * Shows a catheter room's bound consultants and lets the bound initiator start or end a
 * consultation, with a running clock of how long it has been open. Activation loads the room from
 * the repository. If a consultation is already running, it derives the elapsed time from the
 * recorded start and lets a one-second DispatcherTimer add one second to OpenTime per tick.
 * OpenOrCloseAsync treats IsOpen as the requested new state, calls the matching start or end
 * service and restores IsOpen on failure. A real close stops the timer and drops it.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using Volo.Abp.DependencyInjection;

namespace CybeLix.RenbeNor
{
    public class OpenConsulationDetailViewModel : Screen,  ITransientDependency
    {
        private readonly ICatheterMeetingRepository _catheterMeetingRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Its IsConsultationInitiator flag is cleared after a successful unbind.
        /// </summary>
        private readonly User _user;

        private BindableCollection<User> _consulators = new();

        public BindableCollection<User> Consulators
        {
            get => _consulators;
            set
            {
                if (Equals(_consulators, value))
                {
                    return;
                }

                _consulators = value;
                NotifyOfPropertyChange(nameof(Consulators));
            }
        }

        /// <summary>
        /// Ticks on the dispatcher of the thread that built this view model, so OpenTime changes on
        /// that thread.
        /// </summary>
        private DispatcherTimer _timer;

        private TimeSpan? _openTime;

        public TimeSpan? OpenTime
        {
            get => _openTime;
            set
            {
                if (Nullable.Equals(_openTime, value))
                {
                    return;
                }

                _openTime = value;
                NotifyOfPropertyChange(nameof(OpenTime));
            }
        }
        private bool _isOpen;

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                if (_isOpen == value)
                {
                    return;
                }

                _isOpen = value;
                NotifyOfPropertyChange(nameof(IsOpen));
            }
        }

        public OpenConsulationDetailViewModel(ICatheterMeetingRepository catheterMeetingRepository,IEventAggregator eventAggregator,ILifetimeScope lifetimeScope,
            IWindowManager windowManager, User user)
        {
            _catheterMeetingRepository = catheterMeetingRepository;

            // Ticks do nothing until a consultation is running, because CalcDuration acts only
            // when OpenTime has a value.
            _timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, CalcDuration,
                Dispatcher.CurrentDispatcher);

            _eventAggregator = eventAggregator;
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
            DisplayName = string.Empty;

            _user = user;
        }

        /// <summary>
        /// Adds the interval instead of recomputing from the start time, so the clock advances in
        /// one-second steps. For example, 00:05:30 becomes 00:05:31 on the next tick.
        /// </summary>
        private void CalcDuration(object sender, EventArgs e)
        {
            if (OpenTime.HasValue)
            {
                OpenTime = OpenTime.Value.Add(_timer.Interval);
            }           
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var result = await _catheterMeetingRepository.GetCatheterBindedConsulatorsAsync();
            // Only a StatusCode of "000000" fills the list and title. Any other status leaves them
            // as they were.
            if (result.StatusCode == "000000")
            {
               Consulators = new BindableCollection<User>(result.Data.Specialist);

               DisplayName = result.Data.CatheterRoomName;

                if (result.Data.InConsultation == true)
                {
                    IsOpen = true;
                    // Elapsed time comes from the recorded start. A start at 10:00:00 read at
                    // 10:05:30 gives 00:05:30, and the timer carries on from there.
                    OpenTime = DateTime.Now - result.Data.ConsultationTime;
                    _timer.Start();
                }
            }
            await base.OnActivateAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {

            // Only a real close stops the timer and unhooks CalcDuration. A plain deactivation
            // leaves it counting.
            if (close)
            {
                _timer.Stop();
                _timer.Tick -= CalcDuration;

                _timer = null;
                OpenTime = null;
            }

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        public async Task OpenOrCloseAsync()
        {
            if (IsOpen)
            {
                var result = await _catheterMeetingRepository.InitMeetingAsync();
                if (result.StatusCode == "000000")
                {
                    // Counting starts from zero because the consultation has only now been
                    // started.
                    OpenTime=TimeSpan.Zero;
                    _timer.Start();
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("会诊已开启","",""));
                }
                else
                {
                    // Restores the toggle so the view shows the consultation as not open, then
                    // shows the service message, or an empty toast when that message is null.
                    IsOpen = false;
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.StatusMessage??"", "", ""));
                }
            }
            else
            {
                var result = await _catheterMeetingRepository.EndMeetingAsync();
                if (result.StatusCode == "000000")
                {
                    _timer.Stop();
                    OpenTime= null;
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("会诊已结束", "", ""));
                }
                else
                {
                    // Ending failed, so the toggle is set back to open and the clock keeps
                    // running.
                    IsOpen = true;
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.StatusMessage ?? "", "", ""));
                }
            }
        }
        public async Task UnBindCatheterAccountAsync()
        {

            //判断是否在会诊中
            if (IsOpen)
            {
                // Unbinding is refused while a consultation is open.
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请先结束会诊后再来解绑", "", ""));
                return;
            }

            NotifyWindowViewModel delWin = _lifetimeScope.Resolve<NotifyWindowViewModel>();

            delWin.MessageType = NotifyWindowType.Confirm;
            delWin.Text = "确定要解绑当前账号吗?"; 
            await _windowManager.ShowDialogAsync(delWin);

            // Only OK leads to the unbind call. On success the shared user loses initiator status
            // and this window closes.
            if (delWin.MessageResult == NotifyWindowResult.OK)
            {
                var result = await _catheterMeetingRepository.UnBind2MeetingInitiatorAsync();
                if (result.StatusCode == "000000")
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("解绑成功", "", ""));
                    _user.IsConsultationInitiator = false;
                    await TryCloseAsync();
                }
                else
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("解绑失败", "", ""));
                }
            }
 
        }
        /// <summary>
        /// Brings an existing window to the front. Nothing happens when the view is not attached or
        /// is not a Window.
        /// </summary>
        public void Show()
        {
            var subWindow = GetView() as Window;
            subWindow?.Activate();
        }

    }
}
