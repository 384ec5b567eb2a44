/*
 * Runs a cascading province, city and hospital picker. Provinces load when the view appears.
 * Choosing a province fetches its cities, and choosing a city fetches its hospitals; each list is
 * cleared first and refilled only when the status is "000000". The user may instead open
 * SetHosptialNameViewModel to type a custom hospital, which is passed straight to the caller
 * before this screen closes. Otherwise OnDeactivateAsync reports the selected city and hospital
 * through HospitalCallBackAction and then nulls all state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;

namespace CybeLix.RenbeNor;

public class SelectHosptialViewModel : Screen
{
   
    /// <summary>
    /// Name of the placeholder hospital appended after each successful hospital fetch; it carries
    /// HospitalId 0, which ButtonStateChanged treats as not confirmable.
    /// </summary>
    const  string otherHospitalName="其他";
    private readonly IAuthenRepository _authenRepository;
    private readonly IWindowManager _windowManager;
    /// <summary>
    /// Used to resolve the SetHosptialNameViewModel that ShowSetHosptialName displays.
    /// </summary>
    private readonly ILifetimeScope _lifetimeScope;
    private BindableCollection<Provice> proviceCollection = new BindableCollection<Provice>();
    private Provice selectedProvice;
    private BindableCollection<City> cityCollection = new BindableCollection<City>();
    private City selectedCity;
    private BindableCollection<Hospital> hospitalCollection = new BindableCollection<Hospital>();
    private Hospital selectedHospital;
    public BindableCollection<Provice> ProviceCollection
    {
        get=>proviceCollection;
        set
        {
            if (Equals(proviceCollection, value))
            {
                return;
            }

            proviceCollection = value;
            NotifyOfPropertyChange(nameof(ProviceCollection));
        }
    }
    
    public Provice SelectedProvice
    {
        get=>selectedProvice;
        set
        {
            if (Equals(selectedProvice, value))
            {
                return;
            }

            selectedProvice = value;
            NotifyOfPropertyChange(nameof(SelectedProvice));
        }
    }
    
    public BindableCollection<City> CityCollection
    {
        get=>cityCollection;
        set
        {
            if (Equals(cityCollection, value))
            {
                return;
            }

            cityCollection = value;
            NotifyOfPropertyChange(nameof(CityCollection));
        }
    }
    
    public City SelectedCity
    {
        get=>selectedCity;
        set
        {
            if (Equals(selectedCity, value))
            {
                return;
            }

            selectedCity = value;
            NotifyOfPropertyChange(nameof(SelectedCity));
        }
    }
    
    public BindableCollection<Hospital> HospitalCollection
    {
        get=>hospitalCollection;
        set
        {
            if (Equals(hospitalCollection, value))
            {
                return;
            }

            hospitalCollection = value;
            NotifyOfPropertyChange(nameof(HospitalCollection));
        }
    }
    
    public Hospital SelectedHospital
    {
        get=>selectedHospital;
        set
        {
            if (Equals(selectedHospital, value))
            {
                return;
            }

            selectedHospital = value;
            NotifyOfPropertyChange(nameof(SelectedHospital));
        }
    }

    /// <summary>
    /// Backing lists that only the DEBUG helpers fill; OnDeactivateAsync sets both to null.
    /// </summary>
    private List<City> Citys
    {
        get=>citys;
        set
        {
            if (Equals(citys, value))
            {
                return;
            }

            citys = value;
            NotifyOfPropertyChange(nameof(Citys));
        }
    }
   
    private List<Hospital> Hospitals
    {
        get=>hospitals;
        set
        {
            if (Equals(hospitals, value))
            {
                return;
            }

            hospitals = value;
            NotifyOfPropertyChange(nameof(Hospitals));
        }
    }
    public SelectHosptialViewModel(IAuthenRepository authenRepository, ILifetimeScope lifetimeScope,IWindowManager windowManager)
    {
        _lifetimeScope = lifetimeScope;
        _windowManager = windowManager;
        _authenRepository = authenRepository;
        DisplayName = "";
    }

    
    /// <summary>
    /// Receives the selected city and hospital. It is invoked from OnDeactivateAsync, or from
    /// GetHospitalCallBack when a custom name is entered.
    /// </summary>
    private Action<City,Hospital> hospitalCallBackAction;
    private List<City> citys = new List<City>();
    private List<Hospital> hospitals = new List<Hospital>();

    public Action<City,Hospital> HospitalCallBackAction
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

    private bool buttonIsEnable;

    public bool ButtonIsEnable
    {
        get => buttonIsEnable;
        set
        {
            if (buttonIsEnable == value) return;
            buttonIsEnable = value;
            NotifyOfPropertyChange();
        }
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        
        return base.OnActivateAsync(cancellationToken);
    }
    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // This is invoked before clearing so the selections are still readable. If
        // GetHospitalCallBack has already reported and nulled the callback, this call does
        // nothing, so the caller is notified only once.
        HospitalCallBackAction?.Invoke(SelectedCity,SelectedHospital);
        ProviceCollection=null;
        CityCollection=null;
        HospitalCollection=null;
        Citys = null;
        Hospitals = null;
        SelectedHospital = null;
        SelectedProvice = null;
        SelectedCity = null;
        HospitalCallBackAction = null;
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// base.OnViewLoaded runs only after the province fetch has finished.
    /// </summary>
    protected override async void OnViewLoaded(object view)
    {
        await AddProvices();
        base.OnViewLoaded(view);
    }

    /// <summary>
    /// The province collection is replaced only for a non-null response whose StatusCode equals
    /// "000000"; otherwise the current list stays.
    /// </summary>
    private async Task AddProvices()
    {
        var repositoryResponse = await _authenRepository.GetProviceListAsync();
        if (repositoryResponse?.StatusCode == "000000")
        {
            ProviceCollection= new BindableCollection<Provice>(repositoryResponse.Data);
        }
    }

    [Conditional("DEBUG")]
    private void AddDebugProvices()
    {
        ProviceCollection.Add(new Provice() {ProviceId = 0,ProviceName = "河北省"});
        ProviceCollection.Add(new Provice() {ProviceId = 1,ProviceName = "北京市"});
        ProviceCollection.Add(new Provice() {ProviceId = 2,ProviceName = "天津市"});
        ProviceCollection.Add(new Provice() {ProviceId = 3,ProviceName = "吉林省"});
        ProviceCollection.Add(new Provice() {ProviceId = 0,ProviceName = "江苏省"});
        ProviceCollection.Add(new Provice() {ProviceId = 0,ProviceName = "河北省"});
        ProviceCollection.Add(new Provice() {ProviceId = 1,ProviceName = "北京市"});
    }
    
    [Conditional("DEBUG")]
    private void AddDebugCitys()
    {
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "石家庄市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "唐山市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "秦皇岛市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "邢台市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "石家庄市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "唐山市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "秦皇岛市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "邢台市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "石家庄市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "唐山市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "秦皇岛市"});
        Citys.Add(new City() {ProvinceId =0,CityId = 1,CityName = "邢台市"});
    }
    /// <summary>
    /// Adds twenty sample hospitals with ids 1 through 20, each name ending in test1 through
    /// test20.
    /// </summary>
    [Conditional("DEBUG")]
    private void AddDebugHospitals()
    {
        for (int i = 1; i <= 20; i++)
        {
            Hospitals.Add(new Hospital()
            {
                HospitalName = $"测试医院测试医院测试医院test{i}" , HospitalId = i
            });
        }
    }
    
    /// <summary>
    /// A null province is ignored. The city list is cleared in place before the fetch, so it shows
    /// nothing while the request is pending and stays empty if the status is not "000000".
    /// </summary>
    public async Task ProvicenChange(Provice provice)
    {
        if (provice is null)
        {
            return;
        }

        CityCollection.Clear();
        var response = await _authenRepository.GetCityListAsync(provice.ProviceId);
        if (response?.StatusCode == "000000")
        {
            CityCollection.AddRange(response.Data);
        }
        
        // Awaiting a completed task adds nothing after the fetch.
        await Task.CompletedTask;
    }
    
    /// <summary>
    /// Follows the same pattern as ProvicenChange, keyed by city.CityId. After a successful fetch
    /// the placeholder entry is appended last, so a city with three hospitals yields four entries;
    /// on failure the list stays empty and no placeholder is added.
    /// </summary>
    public async Task CityChange(City city)
    {
        if (city is null)
        {
            return;
        }

        HospitalCollection.Clear();
        var response = await _authenRepository.GetHospitalListAsync(city.CityId);
        if (response?.StatusCode == "000000")
        {
            HospitalCollection.AddRange(response.Data);
            HospitalCollection.Add(new Hospital(){HospitalId = 0,HospitalName = otherHospitalName});
        }
    }

    /// <summary>
    /// Starts closing without awaiting it; the resulting OnDeactivateAsync reports SelectedCity and
    /// SelectedHospital.
    /// </summary>
    public  void ComfireHospital()
    {
        this.TryCloseAsync();
    }

    /// <summary>
    /// Subscribes GetHospitalCallBack to the dialog's callback and then shows the dialog modally;
    /// the dialog invokes the callback when it deactivates.
    /// </summary>
    public async void ShowSetHosptialName()
    {
        var model= _lifetimeScope.Resolve<SetHosptialNameViewModel>();
        model.HospitalCallBackAction+=GetHospitalCallBack;
        await _windowManager.ShowDialogAsync(model);
    }

    /// <summary>
    /// A non-null hospital means a custom name was entered. The caller receives SelectedCity with
    /// that hospital, the callback is nulled so OnDeactivateAsync will not report again, and this
    /// screen closes. A null hospital, from closing the dialog without a name, leaves this screen
    /// open.
    /// </summary>
    private async void GetHospitalCallBack(Hospital obj)
    {
        if (obj != null)
        {
            HospitalCallBackAction?.Invoke(SelectedCity,obj);//省市医院就填入自定义医院
            HospitalCallBackAction = null;
            await TryCloseAsync();
        }
    }

    /// <summary>
    /// Disabled for null and for HospitalId 0, the placeholder's id, so that entry cannot be
    /// confirmed here; any other id enables the button.
    /// </summary>
    public void ButtonStateChanged(Hospital hospital)
    {
        if (hospital == null || hospital.HospitalId==0)
        {
            ButtonIsEnable = false;
            return;
        }

        ButtonIsEnable = true;
    }



}
