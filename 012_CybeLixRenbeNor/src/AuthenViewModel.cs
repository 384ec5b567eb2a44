/*
 * Runs the form for applying for a doctor's credential authentication. When the view loads, it
 * fetches the latest result from IAuthenRepository, shows a status tip and pre-fills the name,
 * city, hospital, discipline, title and certificate images. Hospital, city and discipline come
 * back through callbacks from modal picker dialogs resolved from the Autofac scope, and images
 * uploaded through CosAccessor add their URLs to the submitted list. SubmitAsync validates the
 * form, calls ApplyAuth and closes on success. On deactivation the recorded AuthStatus goes to
 * AuthStatusCallBack before the fields are cleared, so whoever opened the window learns the
 * outcome.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// AuthenViewModel：认证业务视图模型
    /// </summary>
    public class AuthenViewModel : Caliburn.Micro.Screen
    {
        #region 1、字段
        /// <summary>
        /// Autofac scope used to resolve a fresh picker dialog or CosAccessor each time one is
        /// needed.
        /// </summary>
        private readonly ILifetimeScope _lifetimeScope;

        private readonly IWindowManager _windowManager;

        /// <summary>
        /// 事件聚合器
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        private readonly IAuthenRepository _authenRepository;

        /// <summary>
        /// Supplies the Mobile value that prefixes each uploaded object's key.
        /// </summary>
        private User userInfo;

        /// <summary>
        /// Set when a certificate image is available: either a loaded result with a non-empty first
        /// URL or a successful upload. Both VerifyForm and SubmitButtonStateChanged require it.
        /// </summary>
        private bool _isUploadAuthenFile = false;

        /// <summary>
        /// Status handed to AuthStatusCallBack on deactivation. It keeps its default enum value
        /// unless a loaded result or a successful submission sets it.
        /// </summary>
        private AuthStatus _authStatus;
        #endregion

        #region 2、属性

        /// <summary>
        /// 默认图
        /// </summary>
        public string DefaultUrl { get => _defaultUrl; set { if (string.Equals(_defaultUrl, value, StringComparison.Ordinal)) return; _defaultUrl = value; NotifyOfPropertyChange(nameof(DefaultUrl)); } }

        /// <summary>
        /// Placeholder image shown until a loaded or uploaded certificate URL replaces it.
        /// </summary>
        private string _defaultUrl = "pack://application:,,,/RenbeNor;component/Resources/uploadauthen.jpg";

        /// <summary>
        /// Certificate image URLs passed as an array to ApplyAuth. The list is filled from the
        /// latest result and extended by uploads.
        /// </summary>
        private List<string> urls = new List<string>();

        /// <summary>
        /// 提示消息
        /// </summary>
        public string LastestAuthResultTip { get => _authMessage; set { if (string.Equals(_authMessage, value, StringComparison.Ordinal)) return; _authMessage = value; NotifyOfPropertyChange(nameof(LastestAuthResultTip)); } }

        private string _authMessage;

        /// <summary>
        /// 医院信息
        /// </summary>
        public Hospital Hospital { get => _hospital; set { if (Equals(_hospital, value)) return; _hospital = value; NotifyOfPropertyChange(nameof(Hospital)); } }

        private Hospital _hospital;
        /// <summary>
        /// 城市
        /// </summary>
        public City City { get => _city; set { if (Equals(_city, value)) return; _city = value; NotifyOfPropertyChange(nameof(City)); } }

        private City _city;

        /// <summary>
        /// 科室信息
        /// </summary>
        public Discipline Discipline { get => _discipline; set { if (Equals(_discipline, value)) return; _discipline = value; NotifyOfPropertyChange(nameof(Discipline)); } }

        private Discipline _discipline;

        /// <summary>
        /// 医生职称
        /// </summary>
        public int DoctorTitle { get => _doctorTitle; set { if (_doctorTitle == value) return; _doctorTitle = value; NotifyOfPropertyChange(nameof(DoctorTitle)); } }

        private int _doctorTitle;

        /// <summary>
        /// 真实姓名
        /// </summary>
        public string RealName { get => _reaLName; set { if (string.Equals(_reaLName, value, StringComparison.Ordinal)) return; _reaLName = value; NotifyOfPropertyChange(nameof(RealName)); } }

        private string _reaLName;

        /// <summary>
        /// 正确提交按钮是否可用
        /// </summary>
        public bool SubmitButtonIsEnable { get => submitButtonIsEnable; set { if (submitButtonIsEnable == value) return; submitButtonIsEnable = value; NotifyOfPropertyChange(nameof(SubmitButtonIsEnable)); } }

        private bool submitButtonIsEnable;

        /// <summary>
        /// 认证状态变更后的CallBack
        /// </summary>
        public Action<AuthStatus> AuthStatusCallBack
        {
            get => _authStatusCallBack;
            set
            {
                if (Equals(_authStatusCallBack, value))
                    return;
                _authStatusCallBack = value;
                NotifyOfPropertyChange(nameof(AuthStatusCallBack));
            }
        }

        private Action<AuthStatus> _authStatusCallBack;
        #endregion

        #region 3、构造函数
        /// <summary>
        /// 重构函数
        /// </summary>
        public AuthenViewModel(ILifetimeScope lifetimeScope, IWindowManager windowManager, IAuthenRepository authenRepository, IEventAggregator eventAggregator, User user)
        {
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
            _authenRepository = authenRepository;
            _eventAggregator = eventAggregator;
            userInfo = user;
            DisplayName = "";
        }
        #endregion

        #region 4、方法

        /// <summary>
        /// view加载时候执行的方法
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            // -1 marks that no title is chosen, and VerifyForm and SubmitButtonStateChanged both
            // test for it. It is set before the query so that a loaded result can still overwrite
            // it.
            DoctorTitle = -1;
            // Awaited so that the form is filled before the base loaded handling runs.
            await QueryLastestAuthResult();
            base.OnViewLoaded(view);
        }


        /// <summary>
        /// 查询最新的认证结果
        /// </summary>
        private async Task QueryLastestAuthResult()
        {
            // Only a response whose StatusCode is "000000" and whose Data is present changes the
            // tip or the form. Anything else leaves the form as it is, for manual entry.
            var authResponse = await _authenRepository.QueryLastestAuth();
            if (authResponse?.StatusCode == "000000")
            {
                if (authResponse?.Data == null)
                    return;
                // Status 1 means approved, 0 under review, -1 rejected (AuthResult.Status). Any other value leaves the
                // tip and _authStatus unchanged but still fills in the form below.
                switch (authResponse?.Data.Status)
                {
                    case 1:
                        LastestAuthResultTip = "资料审核成功!";
                        _authStatus = AuthStatus.Authenticated;
                        break;
                    case 0:
                        LastestAuthResultTip = "资料审核中...";
                        _authStatus = AuthStatus.Authenticating;
                        break;
                    case -1:
                        // Example: FailReason 2 gives the tip 资料审核失败!姓名错误. An unmapped code
                        // appends nothing.
                        LastestAuthResultTip = "资料审核失败!" + GetFailReason(authResponse.Data.FailReason);
                        _authStatus = AuthStatus.Unauthenticated;
                        break;
                    default:
                        break;
                }
                RealName = authResponse.Data.RealName;
                City = authResponse.Data.City;
                Hospital = authResponse.Data.Hospital;
                // A result with no linked hospital is shown as a custom entry with HospitalId 0
                // and the free-text NewHospital name. Hospital is then non-null and passes
                // validation.
                if (Hospital == null)
                {
                    Hospital = new Hospital() { HospitalId = 0, HospitalName = authResponse.Data.NewHospital };//自定义医院
                }
                Discipline = authResponse.Data.Discipline;
                DoctorTitle = authResponse.Data.DoctorTitle;
                // The first certificate URL becomes the displayed image, so the indexing needs
                // CertUrls to hold at least one entry. Count() counts that string's characters, so
                // any non-empty first URL marks the file as uploaded.
                urls = authResponse.Data.CertUrls.ToList();
                DefaultUrl = urls[0];
                if (DefaultUrl.Count() > 0)
                {
                    _isUploadAuthenFile = true;
                }
                // The button is enabled after any successful load, without going through
                // SubmitButtonStateChanged.
                SubmitButtonIsEnable = true;
            }
        }

        /// <summary>
        /// 验证表单
        /// </summary>
        private async Task<bool> VerifyForm()
        {
            // Checks run in a fixed order and stop at the first failure, so at most one toast
            // appears per attempt. The upload check comes last.
            if (string.IsNullOrEmpty(RealName))
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请输入您的真实姓名!"));
                return false;
            }
            if (Hospital == null)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请选择医院!"));
                return false;
            }
            if (Discipline == null)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请选择科室!"));
                return false;
            }
            if (DoctorTitle == -1)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请选择职称!"));
                return false;
            }
            if (!_isUploadAuthenFile)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请上传身份证明文件!"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 提交
        /// </summary>
        public async void SubmitAsync()
        {
            // Nothing is sent unless validation passed. The request carries the name, the URL
            // array, the discipline, title, city and hospital IDs, and the hospital name; that
            // name is what a custom hospital with ID 0 relies on.
            if (await VerifyForm())
            {
                var response = await _authenRepository.ApplyAuth(RealName, urls.ToArray(), Discipline.DisciplineId, DoctorTitle, City.CityId, Hospital.HospitalId, Hospital.HospitalName);
                // Any status other than "000000", including a null response, keeps the window open
                // and shows the returned message in a toast owned by this view.
                if (response?.StatusCode != "000000")
                {
                    var owner = GetView();
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(response?.StatusMessage) { Owner = owner });
                    return;
                }
                // Recording Authenticating before closing means the deactivation step reports that
                // status to AuthStatusCallBack.
                _authStatus = AuthStatus.Authenticating;
                await TryCloseAsync();//关闭
            }
        }

        /// <summary>
        /// 弹出选择医院-科室信息
        /// </summary>
        public async void ShowSelectHosptial()
        {
            // A new picker is resolved on every call. Its callback fills City and Hospital when a
            // choice is made, while this method awaits the modal dialog.
            SelectHosptialViewModel selectHosptialViewModel = _lifetimeScope.Resolve<SelectHosptialViewModel>();
            selectHosptialViewModel.HospitalCallBackAction += GetHospitalCallBack;
            await _windowManager.ShowDialogAsync(selectHosptialViewModel);
        }

        private void GetHospitalCallBack(City city, Hospital obj)
        {
            City = city;
            Hospital = obj;
        }

        /// <summary>
        /// 弹出科室相关信息
        /// </summary>
        public async void ShowSelectDiscipline()
        {
            // Same pattern as the hospital picker, with GetDisciplineCallBack filling Discipline.
            SelectDisciplineViewModel selectDisciplineViewModel = _lifetimeScope.Resolve<SelectDisciplineViewModel>();
            selectDisciplineViewModel.DisciplineCallBackAction += GetDisciplineCallBack;
            await _windowManager.ShowDialogAsync(selectDisciplineViewModel);
        }

        private void GetDisciplineCallBack(Discipline obj)
        {
            Discipline = obj;
        }

        /// <summary>
        /// 上传附件认证文件
        /// </summary>
        public async void UploadAuthenFileAsync()
        {
            var title = "选择图片";
            var filter = "All Image Files|*.jpg;*.png;*.jpeg|jpg文件|*.jpg|png文件|*.png|jpeg文件|*.jpeg";
            OpenFileDialog openFileDialog = new OpenFileDialog();     //选择开启文件访问流
            openFileDialog.Title = title;
            openFileDialog.Filter = filter;
            openFileDialog.FileName = string.Empty;          //展示文件名 
            // Cancelling returns before anything is resolved or uploaded.
            if (openFileDialog.ShowDialog() == DialogResult.Cancel) return;
            var cosAccessor = _lifetimeScope.Resolve<CosAccessor>();
            // The key uses the Mobile value as a folder, then a new GUID and the chosen file's
            // extension. For example, picking a .png yields Mobile/guid.png, so repeated uploads
            // get distinct keys.
            var fileName = $"{userInfo.Mobile}/{Guid.NewGuid().ToString()}{System.IO.Path.GetExtension(openFileDialog.FileName)}";
            // Only an uploaded file's URL goes first in the list that is submitted.
            var isSuccess = await cosAccessor.UploadObjectAsync(openFileDialog.FileName, fileName);
            if (isSuccess)
            {
                urls.Insert(0, cosAccessor.GetAbsoluteUrl(fileName));
                _isUploadAuthenFile = true;
                // The newest upload becomes the displayed image.
                DefaultUrl = urls[0];
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("图片上传失败,请稍后重试!"));
            }
            // Runs after both success and failure, so the button reflects the current flag and
            // fields.
            SubmitButtonStateChanged();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Maps reject reasons 0 to 5 to display text. Any other code yields an empty string.
        /// </summary>
        private string GetFailReason(int code)
        {
            string reason = string.Empty;
            switch (code)
            {
                case 0: reason = "无"; break;
                case 1: reason = "证件不合规"; break;
                case 2: reason = "姓名错误"; break;
                case 3: reason = "医生职称错误"; break;
                case 4: reason = "医院信息错误"; break;
                case 5: reason = "科室信息错误"; break;
            }

            return reason;
        }

        /// <summary>
        /// 提交按钮是否可用的状态修改
        /// </summary>
        public void SubmitButtonStateChanged()
        {
            // Mirrors the checks in VerifyForm and enables the button only when every one of them
            // passes.
            if (!string.IsNullOrEmpty(RealName) && Discipline != null && Hospital != null && DoctorTitle != -1 && _isUploadAuthenFile)
            {
                SubmitButtonIsEnable = true;
            }
            else
            {
                SubmitButtonIsEnable = false;
            }
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // 认证状态的回调
            AuthStatusCallBack?.Invoke(_authStatus);
            // The callback has already run above. Clearing the callback first would let the
            // null-conditional call skip the notification, so this order matters.
            urls = null;
            AuthStatusCallBack = null;
            Hospital = null;
            City = null;
            Discipline = null;
            return base.OnDeactivateAsync(close, cancellationToken);
        }
        #endregion
    }
}
