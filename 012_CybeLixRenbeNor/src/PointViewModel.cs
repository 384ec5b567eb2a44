/*
 * Shows the current user's point records as a tab of the personal center. Activation loads the
 * list from the repository with the filters in PointSearchFromItem. The search dialog's callback
 * replaces those filters, reapplies the user's mobile number and reloads. Choosing a record opens
 * the shared detail dialog, preloaded with that record and its remark. Loaded records without a
 * CatheterRoomName are dropped, the rest are shown newest first, and a failed load is reported
 * through a ToastMsg.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using System.ComponentModel;
using System.Windows;

namespace CybeLix.RenbeNor;

public class PointViewModel : BasePersonCenterViewModel
{
    private readonly IConduitRepository conduitRepository;
    private readonly IEventAggregator eventAggregator;
    public User userInfo;
    public ScoreSearchFormViewModel scoreSearchFormViewModel;
    public PointDetailViewModel pointDetailViewModel;
    private readonly IWindowManager windowManager;

    private string processText;

    private string score;

    public string ProcessText
    {
        get => processText;
        set
        {
            if (string.Equals(processText, value, StringComparison.Ordinal)) return;
            processText = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProcessText)));
        }
    }

    public string Score
    {
        get => score;
        set
        {
            if (string.Equals(score, value, StringComparison.Ordinal)) return;
            score = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Score)));
        }
    }

    /// <summary>
    /// Starts as a fresh filter so the constructor can set UserPhone on it before any search runs.
    /// </summary>
    private PointSearchFrom pointSearchFromItem = new PointSearchFrom();
    public PointSearchFrom PointSearchFromItem
    {
        get => pointSearchFromItem;
        set
        {
            if (Equals(pointSearchFromItem, value)) return;
            pointSearchFromItem = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(PointSearchFromItem)));
        }
    }

    /// <summary>
    /// Each successful load replaces the whole collection rather than editing it in place.
    /// </summary>
    private BindableCollection<ConsultatPoint> points = new BindableCollection<ConsultatPoint>();
    public BindableCollection<ConsultatPoint> Points
    {
        get => points;
        set
        {
            if (Equals(points, value)) return;
            points = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Points)));
        }
    }

    /// <summary>
    /// Defaults to Visible, the enum's zero value. Only a successful load collapses it, and a
    /// failed load leaves it unchanged.
    /// </summary>
    private Visibility noDataVisibility;

    public Visibility NoDataVisibility
    {
        get => noDataVisibility;
        set
        {
            if (noDataVisibility == value) return;
            noDataVisibility = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(NoDataVisibility)));
        }
    }

    public PointViewModel(User user,
        IConduitRepository conduitRepository,
        IEventAggregator eventAggregator,
        ScoreSearchFormViewModel scoreSearchFormViewModel,
        PointDetailViewModel pointDetailViewModel,
        IWindowManager windowManager)
    {
        DisplayName = "积分";
        PathData = ResourceHelper.GetMenuPersonScoreGeometry();
        this.conduitRepository = conduitRepository;
        userInfo = user;
        this.eventAggregator = eventAggregator;
        this.scoreSearchFormViewModel = scoreSearchFormViewModel;
        this.windowManager = windowManager;
        this.pointDetailViewModel = pointDetailViewModel;
        // The user's mobile and score are copied once here, and Score is not refreshed by later
        // loads.
        PointSearchFromItem.UserPhone = userInfo.Mobile;
        Score = userInfo.Score;
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        await base.OnActivateAsync(cancellationToken);
        // GetPointList is async void, so this task ends when the method reaches its first await,
        // and activation does not wait for the list to arrive.
        await Task.Run(() => GetPointList()).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取积分列表
    /// </summary>
    private async void GetPointList()
    {
        // The busy text is cleared once the request returns, whatever status it carries.
        ProcessText = "数据加载中....";
        var data = await conduitRepository.GetScoreListAsync(
            PointSearchFromItem.ScoreType,
            PointSearchFromItem.HospitalId,
            PointSearchFromItem.DisciplineId,
            PointSearchFromItem.CatheterRoomId,
            PointSearchFromItem.ProvinceId,
            PointSearchFromItem.CityId,
            PointSearchFromItem.PageIndex,
            PointSearchFromItem.PageSize
            );
        ProcessText = "";
        // Success needs both the "000000" status and a non-null Items list. A success response
        // with null Items falls through to the failure toast.
        if (data?.StatusCode == "000000")
        {
            if (data?.Data.Items != null)
            {
                // For example, three items where one has an empty CatheterRoomName leave two, with
                // the latest Add_time first.
                var list = data.Data.Items.Where(t => !string.IsNullOrEmpty(t.CatheterRoomName)).OrderByDescending(t => t.Add_time);
                Points = new BindableCollection<ConsultatPoint>(list);
                NoDataVisibility = Visibility.Collapsed;
                return;
            }
        }
        // Reached for a null response, any other status code, or missing Items.
        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("数据加载失败"));
    }
    /// <summary>
    /// 弹出搜索窗口
    /// </summary>
    public async void ShowPointSearchWin()
    {
        // The callback is attached only for this dialog and cleared once the dialog has closed.
        scoreSearchFormViewModel.SearchResultCallBack = (obj) => SearchResult(obj);
        // The dialog is modal and this await resumes only after it closes, so SearchResult runs
        // while the dialog is still open.
        await windowManager.ShowDialogAsync(scoreSearchFormViewModel);
        scoreSearchFormViewModel.SearchResultCallBack = null;
    }
    /// <summary>
    /// 窗口返回搜索结果
    /// </summary>
    /// <param name="obj"></param>
    private void SearchResult(PointSearchFrom obj)
    {
        // The returned object replaces the one the constructor filled, so UserPhone has to be set
        // again before reloading.
        PointSearchFromItem = obj;
        PointSearchFromItem.UserPhone = userInfo.Mobile;
        // Unlike activation, the reload here starts on the calling thread.
        GetPointList();
    }
    /// <summary>
    /// 查看积分详情
    /// </summary>
    /// <param name="consultatPoint"></param>
    public async void ShowPointDetail(ConsultatPoint consultatPoint)
    {
        // The detail view model is one shared instance, so both fields are overwritten before each
        // show to drop the previous record. Remark is copied separately, so the record itself
        // changes only after a successful submit.
        pointDetailViewModel.ConsultatPointItem = consultatPoint;
        pointDetailViewModel.Remark = consultatPoint.Remark;
        await windowManager.ShowDialogAsync(pointDetailViewModel);
    }
}
