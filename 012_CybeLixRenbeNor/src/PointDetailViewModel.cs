/*
 * Backs the point-detail dialog and saves an edited remark for one record. The caller fills
 * ConsultatPointItem and Remark before showing the dialog. SubmitEditScore then saves the edited
 * remark for that record's ScoreRecordID through the repository. ProcessText shows a busy text
 * while the request runs, and each outcome is reported as a ToastMsg through the event aggregator.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using System.ComponentModel;

namespace CybeLix.RenbeNor;
public class PointDetailViewModel : Screen
{
    private ConsultatPoint consultatPointItem;

    private string processText;
    private string remark;
    private readonly IConduitRepository conduitRepository;
    private readonly IEventAggregator eventAggregator;

    public ConsultatPoint ConsultatPointItem
    {
        get => consultatPointItem;
        set
        {
            // Each setter in this class raises change notification only when the value differs;
            // the string setters compare ordinally.
            if (Equals(consultatPointItem, value)) return;
            consultatPointItem = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConsultatPointItem)));
        }
    }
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
    public string Remark
    {
        get
        {
            return remark;
        }

        set
        {
            if (string.Equals(remark, value, StringComparison.Ordinal)) return;
            remark = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Remark)));
        }
    }


    public PointDetailViewModel(IConduitRepository conduitRepository, IEventAggregator eventAggregator)
    {
        this.conduitRepository = conduitRepository;
        this.eventAggregator = eventAggregator;
    }

    /// <summary>
    /// 提交备注
    /// </summary>
    public async Task SubmitEditScore()
    {
        // A null or empty remark is rejected with a toast, and no request is sent.
        if (string.IsNullOrEmpty(Remark))
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("备注不能为空"));
            return;
        }
        ProcessText = "提交中...";
        // The repository call runs on a pool thread, and ConsultatPointItem must already be set
        // because its ScoreRecordID is read here.
        var data = await Task.Run(() => conduitRepository.EditScoreRemarkAsync(ConsultatPointItem.ScoreRecordID, Remark));
        ProcessText = "";
        // "000000" is treated as success. Only then is the remark written onto the record object,
        // which is the same instance the point list passed in, so the list shows the new text.
        if (data?.StatusCode == "000000")
        {
            ConsultatPointItem.Remark = Remark;
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("操作成功..."));
        }
        else
        {
            // This branch is also reached when data is null, and a generic failure message is shown then.
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(data?.StatusMessage ?? "操作失败..."));
        }
    }
}
