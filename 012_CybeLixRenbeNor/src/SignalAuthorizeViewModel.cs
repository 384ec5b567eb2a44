/*
 * Dialog view model that edits one user's signal grants. On activation it loads a two-level list
 * of SignalAuthorizeModel items for _userId, and ticking a parent copies its Selected state to its
 * children. ConfirmAsync gathers every checked child and stamps each with the grant mode and time
 * range. It then sends them to GiveAuthorizeAsync and closes the dialog with true on status
 * "000000"; otherwise it shows a failure toast and stays open. The start and end times are each
 * picked in a separate SelectDateViewModel dialog.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    public class SignalAuthorizeViewModel : Screen
    {
        BindableCollection<SignalAuthorizeModel> _allSignals = new BindableCollection<SignalAuthorizeModel>();
        public BindableCollection<SignalAuthorizeModel> AllSignals
        {
            get { return _allSignals; }
            set
            {
                if (object.Equals(_allSignals, value))
                {
                    return;
                }
                _allSignals = value;
                NotifyOfPropertyChange(nameof(AllSignals));
            }
        }

        DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                if (Nullable.Equals(_startTime, value))
                {
                    return;
                }
                _startTime = value;
                NotifyOfPropertyChange(nameof(StartTime));
            }
        }

        DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                if (Nullable.Equals(_endTime, value))
                {
                    return;
                }
                _endTime = value;
                NotifyOfPropertyChange(nameof(EndTime));
            }
        }

        private readonly ISignalManageRepository _signalManageRepository;
        /// <summary>
        /// Supplied as a named parameter when the dialog is resolved; every load and save targets
        /// this one user.
        /// </summary>
        private readonly string _userId;
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;

        public SignalAuthorizeViewModel(ISignalManageRepository signalManageRepository,
            string userId,
            ILifetimeScope lifetimeScope,
            IWindowManager windowManager,
            IEventAggregator eventAggregator)
        {
            _signalManageRepository = signalManageRepository;
            _userId = userId;
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Runs on activation; a status other than "000000" leaves AllSignals as it was.
            var response = await _signalManageRepository.GetSignalListAsync(_userId);
            if (response.StatusCode == "000000")
            {
                AllSignals = new BindableCollection<SignalAuthorizeModel>(response.Data);
            }
        }

        /// <summary>
        /// Copies the parent's current Selected value to each child's Checked. For example, a
        /// parent with Selected true and three children leaves all three Checked true; a null
        /// model, or a parent with no children, changes nothing.
        /// </summary>
        public void ParentItemCheckedAsync(SignalAuthorizeModel model)
        {
            if (model == null)
            {
                return;
            }

            if (model.Children?.Count > 0)
            {
                model.Children.ForEach(d =>
                {
                    d.Checked = model.Selected;
                });
            }
        }

        public async Task ConfirmAsync()
        {
            var response = default(BaseDataResponse);
            try
            {
                // Only children are sent, because SelectMany flattens the parents away, and only
                // those whose Checked is true; with nothing checked an empty list is sent.
                var authData = AllSignals.SelectMany(d => d.Children).Where(d => d.Checked == true).ToList();
                // The models are stamped in place, so the same objects held in AllSignals carry
                // the new times and grant type.
                BuildSignalAuthorizeModel(authData);
                response = await _signalManageRepository.GiveAuthorizeAsync(_userId, authData);

            }
            catch (Exception)
            {

                throw;
            }
            if (response.StatusCode == "000000")
            {
                // A true dialog result closes the window; the caller reloads its list after the
                // dialog returns either way.
                await this.TryCloseAsync(true);
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("授权失败"));
            }
        }

        private void BuildSignalAuthorizeModel(IEnumerable<SignalAuthorizeModel> datas)
        {
            if (datas != null)
            {
                foreach (SignalAuthorizeModel item in datas)
                {
                    // Time range mode copies StartTime and EndTime as they are, even while null,
                    // with GrantType 0; otherwise both times are sent as null with GrantType 1.
                    item.StartTime = IsTimeRangeMode ? StartTime : null;
                    item.EndTime = IsTimeRangeMode ? EndTime : null;
                    item.GrantType = IsTimeRangeMode ? 0 : 1;
                }
            }
        }

        public async Task SelectStartTime()
        {
            // A new SelectDateViewModel is resolved for each pick, and MaxTimeLimitation is set
            // before the dialog opens.
            var view = this._lifetimeScope.Resolve<SelectDateViewModel>();
            view.MaxTimeLimitation = false;
            view.SelectDateDelegate = async (date) =>
            {
                await view.TryCloseAsync();
                // The dialog closes first, then the picked value is rebuilt from year to second,
                // so 14:30:15.750 is stored as 14:30:15.
                StartTime = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
            };
            await this._windowManager.ShowDialogAsync(view);
        }

        public async Task SelectEndTime()
        {
            // Same flow as SelectStartTime, but the rebuilt value is stored in EndTime.
            var view = this._lifetimeScope.Resolve<SelectDateViewModel>();
            view.MaxTimeLimitation = false;
            view.SelectDateDelegate = async (date) =>
            {
                await view.TryCloseAsync();
                EndTime = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
            };
            await this._windowManager.ShowDialogAsync(view);
        }

        bool _isTimeRangeMode;
        /// <summary>
        /// Read only while confirming, where it decides whether the chosen times and GrantType 0,
        /// or no times and GrantType 1, are sent.
        /// </summary>
        public bool IsTimeRangeMode
        {
            get { return _isTimeRangeMode; }
            set
            {
                if (_isTimeRangeMode == value)
                {
                    return;
                }
                _isTimeRangeMode = value;
                NotifyOfPropertyChange(nameof(IsTimeRangeMode));
            }
        }

        public async Task CancelAsync()
        {
            // Closes with a false result and sends nothing, so no grant changes are made.
            await this.TryCloseAsync(false);
        }
    }
}
