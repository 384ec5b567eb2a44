/*
 * Shows the current user's devices as a tree grouped by room and lets the user send a
 * DeleteBackPlay request for the checked devices over a chosen date range. On activation,
 * GetDeviceList merges the server's device list, fetched by the user's mobile number, with locally
 * stored signals filtered by the back-play flag. CreateDeviceTreeList then turns the merged list
 * into room nodes with device leaves. SelectDateEvent and ClearEvent fill or empty the two date
 * strings. FormatDataEvent reads the checked leaves and those dates, asks for confirmation and
 * calls DeleteBackPlay. Deactivation drops both the tree and the flat list, so each activation
 * rebuilds them from scratch.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 格式view s模型
    /// 数据清除
    /// </summary>
    public class FormatViewModel : BasePersonCenterViewModel
    {

        private readonly global::RenbeNor.Domain.IUserRepository _userRepository;
        private readonly global::RenbeNor.Domain.IDeviceRepository _deviceRepository;
        #region base

        /// <summary>
        /// 全选/全不选
        /// </summary>
        public bool IsMult
        {
            get => isMult;
            set
            {
                // Returning early on an equal value stops NotifyOfPropertyChange from firing when
                // a binding writes back the same value; the other properties here follow the same
                // pattern.
                if (isMult == value) return;

                isMult = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 设备树结构
        /// </summary>
        public BindableCollection<DeviceTreeListModel> DeviceTreeListModels
        {
            get => deviceTreeListModels;
            set
            {
                // Setting null after a clear, as OnDeactivateAsync does, differs from the held
                // collection and so notifies the view.
                if (Equals(deviceTreeListModels, value)) return;

                deviceTreeListModels = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// 加载等待提示文字
        /// </summary>
        public string LoadingWaitText
        {
            get => loadingWaitText;
            set
            {
                // The comparison is ordinal, and null and an empty string count as different, so
                // going from null to "" still notifies.
                if (string.Equals(loadingWaitText, value, StringComparison.Ordinal))
                {
                    return;
                }

                loadingWaitText = value;
                NotifyOfPropertyChange();
            }
        }

   
        /// <summary>
        /// Holds yyyy-MM-dd text when SelectDateEvent sets it, or an empty string after ClearEvent;
        /// FormatDataEvent appends the start-of-day time before sending it.
        /// </summary>
        public string BeginDate
        {
            get => beginDate;
            set
            {
                if (string.Equals(beginDate, value, StringComparison.Ordinal))
                {
                    return;
                }

                beginDate = value;
                NotifyOfPropertyChange();
            }
        }

  
        /// <summary>
        /// Uses the same format as BeginDate; FormatDataEvent appends 23:59:59 so the whole end day
        /// is included.
        /// </summary>
        public string EndDate
        {
            get => endDate;
            set
            {
                if (string.Equals(endDate, value, StringComparison.Ordinal))
                {
                    return;
                }

                endDate = value;
                NotifyOfPropertyChange();
            }
        }
        /// <summary>
        /// Passed to GetDeviceListAsync and used to filter the local signals; it starts true, so by
        /// default only back-play devices are requested. The setter only notifies, and the value is
        /// read again in GetDeviceList.
        /// </summary>
        public bool IsBackPlay
        {
            get => isBackPlay;
            set
            {
                if (isBackPlay == value)
                {
                    return;
                }

                isBackPlay = value;
                NotifyOfPropertyChange();
            }
        }
        #endregion

        private readonly IEventAggregator eventAggregator;

        private readonly IWindowManager windowManager;
        private readonly ILifetimeScope lifetimeScope;
        private readonly global::RenbeNor.Domain.Authen.IAuthenRepository _authenRepository;

        /// <summary>
        /// 全选/全不选
        /// </summary>
        private bool isMult;

        /// <summary>
        /// 设备树结构
        /// </summary>
        private BindableCollection<DeviceTreeListModel> deviceTreeListModels;

        /// <summary>
        /// 所有设备列表
        /// </summary>
        private List<global::RenbeNor.Domain.DeviceModel> tempDeviceModels;

        /// <summary>
        /// 加载等待提示文字
        /// </summary>
        private string loadingWaitText;

        #region p


        /// <summary>
        /// Injected through the constructor; its Mobile is the key sent to GetDeviceListAsync.
        /// </summary>
        private User userInfo;
        private AutoMapper.IMapper _mapper;
        private bool isBackPlay = true;
        private string beginDate;
        private string endDate;

        #endregion
        private int? MuitMaxNum = 6;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="windowManager"></param>
        /// <param name="lifetimeScope"></param>
        public FormatViewModel(
            global::RenbeNor.Domain.IDeviceRepository deviceRepository,
            IEventAggregator eventAggregator, 
            IWindowManager windowManager, 
            ILifetimeScope lifetimeScope,
            
            global::RenbeNor.Domain.IUserRepository userRepository,
            global::RenbeNor.Domain.Authen.IAuthenRepository authenRepository,
            AutoMapper.IMapper mapper,
            User user)
        {
            DisplayName = "格式化设备记录";
            PathData = ResourceHelper.GetMenuPersonCenterGeometry();
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.lifetimeScope = lifetimeScope;
            this._userRepository= userRepository;
            this._authenRepository= authenRepository;
            this._deviceRepository = deviceRepository;
            this.userInfo = user;
            this._mapper  = mapper;
            this.CanVisiblity = RenbeNorImage.FormatModuleVisibility;
        }

        /// <summary>
        /// 激活
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Loads the devices and builds the tree before base activation finishes; the tree
            // assignment in CreateDeviceTreeList runs before its first await, so it is set when
            // this returns.
            await GetDeviceList();

            await base.OnActivateAsync(cancellationToken);
        }
        /// <summary>
        /// 关闭/隐藏
        /// </summary>
        /// <param name="close"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Clearing before nulling empties the collection that a bound view may still hold;
            // with both set to null, FormatDataEvent and GetCheckedDeviceNum treat the page as
            // empty until the next activation.
            this.DeviceTreeListModels?.Clear();
            this.DeviceTreeListModels = null;

            // Because this list is nulled here, a failed server call on the next activation leaves
            // only local signals in the tree, not earlier server devices.
            tempDeviceModels?.Clear();
            tempDeviceModels = null;
            await base.OnDeactivateAsync(close, cancellationToken);
        }


        #region t
        /// <summary>
        /// 清空数据
        /// </summary>
        public async void FormatDataEvent()
        {

            if (this.DeviceTreeListModels==null)
                return ;

            if (this.DeviceTreeListModels.Count == 0)
                return ;
            // Only leaves one level below each group count; a checked group node adds nothing by
            // itself. Example: group X with checked devices 3 and 7, and group Y with checked
            // device 9, give [3, 7, 9].
            List<int> DeviceIds = this.DeviceTreeListModels.SelectMany(t => t.Children).Where(t => t.IsGrouping == false && t.IsChecked).Select(t=>t.Device.DeviceId).ToList();
            // Null dates mean no range was ever picked, and empty ones come from ClearEvent;
            // either of these, or no checked device, stops here with a toast.
            if (DeviceIds.Count==0 
                || string.IsNullOrEmpty(this.BeginDate)
                || string.IsNullOrEmpty(this.EndDate)
              )
            {

                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"请选中信号和日期进行格式化", "", ""));
                   return;
             }

            // The confirmation dialog is awaited as a modal; any result other than OK leaves the
            // records untouched and shows no toast.
            NotifyWindowViewModel exitWin = lifetimeScope.Resolve<NotifyWindowViewModel>();
            exitWin.MessageType = NotifyWindowType.Confirm;
            exitWin.Text = "是否确定格式化设备记录?";
            await windowManager.ShowDialogAsync(exitWin);
            if (exitWin.MessageResult == NotifyWindowResult.OK)
            {
             // The begin date gets 00:00:00 and the end date 23:59:59, so both boundary days are
             // covered in full; a one-day range sends the same day with both times.
             var res       = await  this._deviceRepository.DeleteBackPlay(DeviceIds.ToArray(), $"{BeginDate} 00:00:00", $"{EndDate} 23:59:59");

                // "000000" is the success code. A null response fails this test and falls through
                // to the else branch, which then shows an empty message.
                if (res?.StatusCode=="000000")
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"格式化成功", "", ""));

                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg($"{res?.StatusMessage}", "", ""));
                }
            }
        }

        /// <summary>
        /// 获取当前选中设备个数
        /// </summary>
        /// <returns></returns>
        public int? GetCheckedDeviceNum()
        {
            var treeList = DeviceTreeListModels;

            // Returns null when there is no tree and 0 when no leaf is checked, counting by the
            // same leaf rule as FormatDataEvent.
            return treeList?.SelectMany(t => t.Children).Where(t => t.IsGrouping == false && t.IsChecked)
                .Select(t => t.Device).Count();
        }

        /// <summary>
        /// 获取设备列表
        /// </summary>
        /// <returns></returns>
        private async Task GetDeviceList()
        {
            //加载数据
            this.LoadingWaitText = "数据加载中...";

            // The wait text is cleared as soon as the call returns, whatever the outcome.
            var request = await _deviceRepository.GetDeviceListAsync(userInfo.Mobile, this.IsBackPlay);
            this.LoadingWaitText = "";

            // Each response group adds its Devices to one flat list; on another status or a null
            // response, tempDeviceModels keeps its current value.
            if (request?.StatusCode=="000000")
            {
                tempDeviceModels = request.Data.SelectMany(it => it.Devices).ToList();
            }


            #region # 本地安装包
            // Local signals are appended after the server devices, or used alone when the list is
            // still null; a null or empty local result changes nothing.
            var localSignal = AddLocalSignalList(IsBackPlay);

            if (localSignal!=null&& localSignal.Count>0)
            {
                if (this.tempDeviceModels == null)
                {
                    this.tempDeviceModels = localSignal;
                }
                else
                {
                    this.tempDeviceModels = this.tempDeviceModels.Concat(localSignal).ToList();
                }
            }
            #endregion
            //分组处理
          
            CreateDeviceTreeList(tempDeviceModels);
            
        }


        #region # 本地安装包
        /// <summary>
        /// Reads the file at ConfigPath.LocalSignalPath, converts it to LocalSignalModel entries
        /// with ToEntityData, keeps those that match the flag and maps them to DeviceModel with
        /// AutoMapper. Empty file content and any exception both return null, so the caller sees
        /// the two cases alike.
        /// </summary>
        private List<global::RenbeNor.Domain.DeviceModel> AddLocalSignalList(bool isBackPlay) {

            try
            {
                var localFilePathFIle = ConfigPath.LocalSignalPath;

                string locaStr = FileHelper.ReadFile(localFilePathFIle);

                if (string.IsNullOrEmpty(locaStr))
                    return null;

                var m = locaStr.ToEntityData<List<LocalSignalModel>>().Where(t =>
                {

                    // With isBackPlay true only BackDevice entries stay; with false every other
                    // type stays, so the two modes never share an entry.
                    return isBackPlay ? t.SignalType == DeviceType.BackDevice : t.SignalType != DeviceType.BackDevice;
                     }).ToList();

                var n =  this._mapper.Map<List<global::RenbeNor.Domain.DeviceModel>>(m);
                return n;
            }
            catch (Exception ex)
            { 
            
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 选择时间范围
        /// </summary>
        /// <returns></returns>
        public async Task SelectDateEvent()
        {
            // The callback writes yyyy-MM-dd strings, the format that FormatDataEvent extends with
            // times; the dates change only through this callback.
            SelectRangeDateViewModel model = lifetimeScope.Resolve<SelectRangeDateViewModel>();
            model.SelectDateDelegate += (begin, end) =>
            {
                this.BeginDate = begin.ToString("yyyy-MM-dd");
                this.EndDate =  end.ToString("yyyy-MM-dd");
            };
            await windowManager.ShowDialogAsync(model);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void ClearEvent()
        {
            // Empty strings fail the IsNullOrEmpty check in FormatDataEvent, so formatting is
            // refused until a new range is picked.
            this.BeginDate = "";
            this.EndDate = "";
        }




        /// <summary>
        /// 生成设备树
        /// </summary>
        /// <param name="deviceModels"></param>
        public async void CreateDeviceTreeList(List<global::RenbeNor.Domain.DeviceModel> deviceModels)
        {
            try
            {
                // A device with a null CatheterRoomName is grouped under an empty room name, since
                // null is not allowed as a dictionary key.
                var dict = deviceModels?.GroupBy(t => t.CatheterRoomName ?? "")
                    .ToDictionary(f => f.Key, f => f.ToList());
                // dict is null only when deviceModels is null; an empty list gives an empty
                // dictionary and so an empty tree, without the toast.
                if (dict == null)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("暂无信号列表", "", ""));
                    return;
                }

                // Builds two levels: one group node per room name, and each device of that room as
                // a leaf that holds its DeviceModel and has no children. Example: devices A and B
                // in room R, plus C with no room, give node R (A, B) and an empty-named node (C).
                // Every node starts unchecked with its checkbox shown.
                this.DeviceTreeListModels = new BindableCollection<DeviceTreeListModel>(
                    dict?.Select(t => new DeviceTreeListModel
                    {
                        IsGrouping = true,
                        DisplayName = t.Key,
                        IsChecked = false,
                        IsShowChecked = true,
                        SourceType=1,
                        Children = new BindableCollection<DeviceTreeListModel>(t.Value.Select(
                            f => new DeviceTreeListModel
                            {
                                IsGrouping = false,
                                Device = f,
                                IsChecked = false,
                                IsShowChecked = true,
                                DisplayName = f.DeviceName,
                                SourceType = 1,
                                Children = null
                            }))
                    }).ToList());
            }
            catch (Exception ex)
            {
                // The error goes to the console log, and any tree set earlier stays bound.
                ConsoleManager.WriteError("CreateDeviceTreeList:"+ex.Message);
            }
          
        }

        #endregion
    }
}
