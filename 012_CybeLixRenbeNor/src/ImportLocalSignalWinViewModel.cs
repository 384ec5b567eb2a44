/*
 * Drives the dialog that imports a local signal configuration file. The user picks a .xgf file
 * through OpenConfigSignalPathDialog, which fills ConfigSignalPath. Import then asks the device
 * repository to parse that file and, if it yields devices, copies it over the local signal file
 * the list window reads. On success a toast goes out through the event aggregator, the opener's
 * callback gets SuccessEvent, the path is cleared and the dialog closes. ImportOld is the retired
 * line-based parser that wrote JSON to a different path.
 */
using AutoMapper;
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using Screen = Caliburn.Micro.Screen;

namespace CybeLix.RenbeNor
{
    public class ImportLocalSignalWinViewModel : Screen
    {
        private string configSignalPath;
        public string ConfigSignalPath
        {
            get => configSignalPath;
            set
            {
                // Ordinal comparison skips the change notification when the same path is assigned
                // again, so bound controls are not refreshed needlessly.
                if (string.Equals(configSignalPath, value, StringComparison.Ordinal)) return;
                configSignalPath = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConfigSignalPath)));
            }
        }




        private ILocalSignalEventCallback _localSignalEventCallback;
        private readonly IEventAggregator eventAggregator;
        private readonly ILocalDeviceRepository _localDeviceRepository;

        /// <summary>
        /// Set by the window that opens this dialog and cleared by it after the dialog closes; when
        /// null, a successful import notifies nobody.
        /// </summary>
        public ILocalSignalEventCallback localSignalEventCallback { get => _localSignalEventCallback; set { 
                if(Equals(_localSignalEventCallback, value)) return;
                _localSignalEventCallback = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(localSignalEventCallback)));
            } }

        public ImportLocalSignalWinViewModel(IEventAggregator eventAggregator,ILocalDeviceRepository localDeviceRepository)
        {
            DisplayName = "导入本地配置文件";
            this.eventAggregator = eventAggregator;
            _localDeviceRepository = localDeviceRepository;
        }

        /// <summary>
        /// 选择文件路径
        /// </summary>
        public void OpenConfigSignalPathDialog()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = "请选择本地配置文件";
            fileDialog.Filter = "信号配置文件|*.xgf";
            fileDialog.FilterIndex = 1;
            // Only an OK result changes the path; cancelling keeps any earlier selection.
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                //获取用户选择文件的路径
                ConfigSignalPath = fileDialog.FileName;
            }
        }

        /// <summary>
        /// 已废弃，导入文件格式更改
        /// </summary>
        [Obsolete("已废弃，导入文件格式更改")]
        public async void ImportOld()
        {
            // An empty path or a file that does not exist falls through to the error toast in the
            // else branch.
            if (!string.IsNullOrEmpty(ConfigSignalPath) && File.Exists(ConfigSignalPath))
            {
                string[] configsList = File.ReadAllLines(ConfigSignalPath);
                if (configsList.Length == 0)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("文件没有内容"));
                    return;
                }

                StringBuilder errMsg = new StringBuilder();
                List<LocalSignalModel> localSignalPaths = new List<LocalSignalModel>();
                // Index 0 is skipped as a header line, so a file with a single line yields no
                // models and ends in the no-data toast.
                for (var i = 0; i < configsList.Length; i++)
                {
                    //第一行是注释
                    if (i > 0)
                    {
                        //替换所有多个空格为单个
                        var configArry = Regex.Replace(configsList[i].Trim(), @"[\s]+", " ").Split(" ".ToCharArray());
                        // Every data line must split into exactly seven fields after whitespace
                        // runs are collapsed: type description, name, IP, port, channel, user,
                        // password. For example "A dev1 h 8000 1 u p" passes, while a name
                        // containing a space gives eight fields and is rejected.
                        if (configArry.Length != 7)
                        {
                            // i is zero-based, so the third line of the file (i = 2) is reported
                            // as number 3.
                            errMsg.Append($"{i + 1}条数据导入失败");
                        }
                        else
                        {
                            // Each model gets a fresh GUID in N format (32 hex digits, no
                            // hyphens); int.Parse throws if the port or channel field is not a
                            // number.
                            LocalSignalModel localSignalModel = new LocalSignalModel
                            {
                                DeviceId=Guid.NewGuid().ToString("N"),
                                SignalType = configArry[0].GetEnumByDescription<global::RenbeNor.Domain.DeviceType>(),
                                DeviceName = configArry[1],
                                IPAddress = configArry[2],
                                DPort = int.Parse(configArry[3]),
                                DCannel = int.Parse(configArry[4]),
                                DUser = configArry[5],
                                DPassword = configArry[6],
                            };

                            localSignalPaths.Add(localSignalModel);
                        }
                    }
                }

                if (localSignalPaths.Count == 0)
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("没有可导入的数据,检测数据格式"));
                    return;
                }

                // All parsed models are serialized to JSON and handed to FileHelper.Save for
                // LocalSignalPath; a false return stops before the success steps.
                if (!FileHelper.Save(ConfigPath.LocalSignalPath, localSignalPaths.ToJsonString()))
                { 
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("数据导入失败"));
                    return;
                }
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("导入成功"));
                localSignalEventCallback?.SuccessEvent();
                ConfigSignalPath = "";
                await TryCloseAsync();
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("请检查文件地址是否合法"));
            }
        }

        public async void Import()
        {
            if (!string.IsNullOrEmpty(ConfigSignalPath) && File.Exists(ConfigSignalPath))
            {
                // The repository does the parsing; the file is accepted only if it returns at
                // least one device, and a null result counts as none.
                var localDevices= await _localDeviceRepository.GetLocalDevicesAsync(ConfigSignalPath);
                if (localDevices?.Count > 0)
                {
                    // The chosen file is copied as-is over NewLocalSignalPath with overwrite
                    // enabled, so the list window reads this same file on its next load.
                    File.Copy(ConfigSignalPath, ConfigPath.NewLocalSignalPath, true);
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("导入成功"));
                    // The opener is notified before the dialog closes, which in the list window
                    // triggers a reload from the copied file.
                    localSignalEventCallback?.SuccessEvent();
                    ConfigSignalPath = "";
                    await TryCloseAsync(null);
                }
                else
                { 
                    // Reached when the repository returns no devices; an empty or missing path
                    // skips both branches and shows no toast.
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("数据异常"));
                }
            }
        }
    }
}
