/*
 * View model for the about page, exposing a bindable version string and an Exit action that closes
 * the whole shell.
 */
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    public class AboutObvoDexViewModel : BaseSettingViewModel
    {
		private string _versionStr = Resource.VersionNum.ToString();

		public string VersionStr
		{
			get => _versionStr;
			set
			{
				if (string.Equals(_versionStr, value))
					return;

				_versionStr = value;

				NotifyOfPropertyChange(() => VersionStr);
			}
		}

		public AboutObvoDexViewModel()
        {
            DisplayName = RenbeNorImage.About;
        }

        public override int Index
        {
            get { return 99; }
        }

        public async Task Exit()
        {
            // Exit only acts when this screen sits in a SettingViewModel hosted by a
            // ShellViewModel; otherwise it does nothing.
            if (Parent is SettingViewModel vm && vm.Parent is ShellViewModel shellViewModel)
            {
                await shellViewModel.TryCloseAsync();
            }
        }
    }
}
