/*
 * Collects a free-text hospital name in a dialog. SetHospitalName rejects null or empty input by
 * publishing a toast on the UI thread. Otherwise it stores a Hospital with id 0 and that name,
 * then closes. On deactivation the stored hospital, or null if none was set, goes to
 * HospitalCallBackAction, and then both are cleared.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor;

public class SetHosptialNameViewModel:Screen
{
    private readonly IEventAggregator _eventAggregator;

    public SetHosptialNameViewModel(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
        DisplayName = "";
    }

    private Hospital currentHospital;

    public Hospital CurrentHospital
    {
        get => currentHospital;
        set
        {
            if (Equals(currentHospital, value)) return;
            currentHospital = value;
            NotifyOfPropertyChange();
        }
    }

    public async void SetHospitalName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请输入医院名称!")); 
            return;
        }

        // HospitalId 0 is the same id the selection screen gives its placeholder entry.
        CurrentHospital = new Hospital() { HospitalId = 0,HospitalName = name };
        await TryCloseAsync();
    }
    
    private Action<Hospital> hospitalCallBackAction;
    public Action<Hospital> HospitalCallBackAction
    {
        get{return hospitalCallBackAction;}
        set
        {
            if (Equals(hospitalCallBackAction, value))
            {
                return;
            }
            hospitalCallBackAction = value;
            NotifyOfPropertyChange(nameof(HospitalCallBackAction));
        }
    }
    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // CurrentHospital is read before it is cleared; in the reverse order the callback would
        // always receive null.
        HospitalCallBackAction?.Invoke(CurrentHospital);
        CurrentHospital = null;
        HospitalCallBackAction = null;
        return base.OnDeactivateAsync(close, cancellationToken);
    }
}
