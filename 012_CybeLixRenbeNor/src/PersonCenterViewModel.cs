/*
 * Builds the personal-center module screen and activates its first MyViewModel child. The
 * constructor adds every injected BasePersonCenterViewModel as a child item, sets the module's
 * menu order, title and icon, and hides its menu. It also initializes and activates that first
 * MyViewModel child with the current user. On initialization the user's Diagnose flag is copied
 * into the bindable Diagnose property. SetDiagnoseStatus later sends a new flag to the TIM profile
 * and updates that property.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System.ComponentModel;

namespace CybeLix.RenbeNor;

/// <summary>
/// 个人中心主页面
/// </summary>
public class PersonCenterViewModel : BaseModuleViewModel
{
    public PersonCenterViewModel(IEnumerable<BasePersonCenterViewModel> items,
        ILifetimeScope lifetimeScope,
        IEventAggregator eventAggregator,
        IWindowManager windowManager,
        User user)
        : base(lifetimeScope, eventAggregator, windowManager)
    {
        Items.AddRange(items);
        ModuleSort = 5;
        DisplayName = "我的";
        ShowMenu = System.Windows.Visibility.Collapsed;
        PathData = ResourceHelper.GetGeometry(ConstValue.Path_Geometry_Menu_Personcenter);
        userInfo = user;
        // If no MyViewModel was injected, Init is skipped and null is passed to activation.
        Items.OfType<MyViewModel>().FirstOrDefault()?.Init(user);
        ActivateItemAsync(Items.OfType<MyViewModel>().FirstOrDefault());
    }

    private User userInfo;

    private bool diagnose;

    public bool Diagnose
    {
        get => diagnose;
        set
        {
            if (diagnose == value) return;
            diagnose = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Diagnose)));
        }
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        return base.OnActivateAsync(cancellationToken);
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
        // The bound flag is seeded from the stored user before the base initialization runs.
        Diagnose = userInfo.Diagnose;
        AddItems();
        await base.OnInitializeAsync(cancellationToken);
    }


    /// <summary>
    /// 设置用户特征码状态
    /// </summary>
    /// <param name="val"></param>
    public void SetDiagnoseStatus(bool? val)
    {
        // A null request changes nothing, so neither the profile nor the flags are touched.
        if (val == null) return;
        //设置特征码标签
        if (TIM.TImSdkService.GetInstance.TIMProfileModifySelfUserProfileCustom("Tag_Profile_Custom_Diagnose", val.Value ? "1" : "0").Code == 0)
        {
            // Code 0 counts as success, and then both the stored user and the bound property take
            // the requested value.
            userInfo.Diagnose = Diagnose = val ?? true;
        }
        else
        {
            // On failure only the bound property changes, to the opposite of the request: asking
            // for true and failing leaves Diagnose false.
            Diagnose = !val ?? false;
        }
    }
    private void AddItems()
    {
    }
}
