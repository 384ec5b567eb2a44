/*
 * Builds the personal-center module from the screens the container injects. The MyViewModel screen
 * is initialised with the current user, and then all person-center screens are added to Items. The
 * ContactViewModel from the module list is appended last. The user's Diagnose flag is copied into
 * a bindable property on initialisation, and changes to it are sent through the TIM SDK as a
 * profile custom field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using AutoMapper;
using Caliburn.Micro;
using TIM;
using RenbeNor.Domain;


namespace CybeLix.RenbeNor
{
    public class CenterViewModel : BaseModuleViewModel
    {
        private User userInfo;
        public CenterViewModel(IEnumerable<BaseModuleViewModel> modules, IEnumerable<BasePersonCenterViewModel> items, User user, ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, IWindowManager windowManager) : base(lifetimeScope, eventAggregator, windowManager)
        {
            userInfo = user;
            DisplayName = "个人中心";
            ShowMenu = System.Windows.Visibility.Collapsed;
            // Only the first MyViewModel is initialised, before the screens are added to Items. If
            // none is injected, the items are still added unchanged.
            var info = items.OfType<MyViewModel>().FirstOrDefault();
            if (info != null) info.Init(userInfo);
            Items.AddRange(items);

            // The contact screen is taken from the module list, not the person-center items, so it
            // comes after all of them.
            var contactVm = modules.OfType<ContactViewModel>().FirstOrDefault();
            if (contactVm != null) Items.Add(contactVm);
        }

        private bool diagnose;

        public bool Diagnose
        {
            get { return diagnose; }
            set
            {
                if (diagnose == value) return;
                diagnose = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Diagnose)));
            }
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken) {
            return base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The stored flag is read before base initialisation runs, so the bound property
            // starts from the user's saved value.
            Diagnose = userInfo.Diagnose;
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Null means no choice was made, and nothing is sent. If the SDK returns a non-zero code,
        /// the property is set to the opposite of val so a bound toggle falls back, and
        /// userInfo.Diagnose keeps its old value.
        /// </summary>
        public void SetDiagnoseStatus(bool ? val)
        {
            if(!val.HasValue)
                return;
            var timProfileModifyResult =
                TImSdkService.GetInstance.TIMProfileModifySelfUserProfileCustom("Tag_Profile_Custom_Diagnose",val.Value?"1":"0");
            if (timProfileModifyResult.Code == 0)
            {
                userInfo.Diagnose = Diagnose = val.Value;
            }
            else
            {
                Diagnose = !val.Value;
            }
           
        }
    }

}
