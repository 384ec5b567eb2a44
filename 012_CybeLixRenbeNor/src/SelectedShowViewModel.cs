/*
 * Dialog view model whose NvrList holds NewNvrMaterialViewModel entries. ConfirmAsync closes it
 * with a true result and CancelAsync with a false result. ITransientDependency registers it so
 * that each resolve gets a new instance.
 */
using AutoMapper;
using Caliburn.Micro;
using System.ComponentModel;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace CybeLix.RenbeNor
{
    public class SelectedShowViewModel : Screen, ITransientDependency
    {
        private BindableCollection<NewNvrMaterialViewModel> nvrList;

        public BindableCollection<NewNvrMaterialViewModel> NvrList
        {
            get => nvrList;
            set
            {
                if (Equals(nvrList, value))
                {
                    return;
                }
                nvrList = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NvrList)));
            }
        }

        public async Task ConfirmAsync()
        {
            await TryCloseAsync(true);
        }

        public async Task CancelAsync()
        {
            await TryCloseAsync(false);
        }

    }
}
