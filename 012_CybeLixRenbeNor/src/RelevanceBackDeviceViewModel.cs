/*
 * Backs a dialog that lets the user choose one LocalSignalModel from a supplied list. The
 * constructor takes the candidates and, when given a device id, preselects the entry whose
 * DeviceId matches. Confirm closes the dialog with a true result, and the choice stays in
 * SelectedDevice.
 */
using Autofac;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    public class RelevanceBackDeviceViewModel:Screen
    {
        private  List<LocalSignalModel> _backDevices;
        private LocalSignalModel _selectedDevice;

        public List<LocalSignalModel> BackDevices { get => _backDevices; set { 
                if(Equals(_backDevices, value)) return;
                _backDevices = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackDevices)));
            } }

        public LocalSignalModel SelectedDevice { get => _selectedDevice; set { 
                if(Equals(_selectedDevice, value)) return;
                _selectedDevice = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedDevice)));
            } }

        public RelevanceBackDeviceViewModel(List<LocalSignalModel> devices,string curbackdeviceid=null)
        {
            DisplayName = "绑定回放";
            BackDevices = devices;

            // When an id is given, devices must not be null because FirstOrDefault runs on it; an
            // id with no match leaves SelectedDevice null.
            if (!string.IsNullOrEmpty(curbackdeviceid))
            {
                SelectedDevice = BackDevices.FirstOrDefault(d => d.DeviceId == curbackdeviceid);
            }
        }


        public async Task Confirm()
        {
            await TryCloseAsync(true);
        }
    }
}
