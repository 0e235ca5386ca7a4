/*
 * Builds the list of networked devices for the device settings screen and opens a detail page for
 * a chosen one. On construction a background task polls the shared ApplicationState device network
 * until every entry has its CompositeModelInfo or about five seconds pass. It then publishes a
 * copy of that list through DeviceCollections. DeviceSettingInfo finds the entry for a given
 * address, raises IsLoading, waits briefly off the UI thread and then pushes DeviceDetailPage on
 * the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelvoLio.Interface;
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.ResponseModels;
using VelvoLio.Shared.Pages.DeviceSetting;
using VelvoLio.Shared.ViewModels.DataModels;
using Xamarin.Forms;

namespace VelvoLio.Shared.ViewModels.DeviceSetting
{
    public partial class DeviceSettingListViewModel : VMBase
    {
        private ObservableCollection<AddressDataParamListModel> _deviceCollections;

        /// <summary>
        /// The list is replaced as a whole rather than edited in place, so this setter's
        /// notification is what tells bindings that the devices changed.
        /// </summary>
        public ObservableCollection<AddressDataParamListModel> DeviceCollections
        {
            get => _deviceCollections;
            set
            {
                _deviceCollections = value;
                OnPropertyChanged(nameof(DeviceCollections));
            }
        }

        public DeviceSettingListViewModel()
        {
            // Fire-and-forget: the constructor returns before the list exists, so
            // DeviceCollections stays null until GetDevices finishes.
            Task.Run(async () => { await GetDevices(); });
        }

        async Task GetDevices()
        {
            // The wait comes first so the snapshot is taken after CompositeModelInfo has had time
            // to arrive; the new collection is a copy, so entries added to DeviceNetwork later do
            // not appear in it.
            await CheckForHardwareType(ApplicationState.Instance.DeviceNetwork);
            DeviceCollections = new ObservableCollection<AddressDataParamListModel>(ApplicationState.Instance.DeviceNetwork);
        }

        async Task CheckForHardwareType(IList<AddressDataParamListModel> addressDataParamListModels)
        {
            await Task.Run(() =>
            {
                // At most 20 checks 250 ms apart, about 5 seconds in all; an empty list passes the
                // first check and exits at once, and entries still missing CompositeModelInfo
                // after the last check are used as they are.
                for (int i = 0; i < 20; i++)
                {
                    var devicesCheck = addressDataParamListModels.Any(a => a.CompositeModelInfo == null);
                    if (!devicesCheck)
                        break;
                    // Sleeping inside Task.Run keeps this blocking wait off the caller's thread.
                    System.Threading.Thread.Sleep(250);
                }
            });
        }

        /// <summary>
        /// Being async void, callers can neither await this nor catch its exceptions; nothing
        /// happens when no device entry matches the address.
        /// </summary>
        public async void DeviceSettingInfo(byte[] address, HardwareType deviceType)
        {
            var deviceSettingInfo = ApplicationState.Instance.DeviceNetwork.Where(data => data.Address == address).FirstOrDefault();
            if (deviceSettingInfo != null)
            {
                IsLoading = true;

                await Task.Run(async () =>
                {
                    await Task.Delay(100);
                    // Navigation has to run on the UI thread; BeginInvokeOnMainThread only queues
                    // the work and returns, so the outer task can complete before the page push
                    // has finished.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Each listed case pushes the same DeviceDetailPage with the matched entry
                        // and type; any other HardwareType leaves the switch without navigating.
                        switch (deviceType)
                        {
                            case HardwareType.BralevoAir:
                            case HardwareType.BralevoAirV1:
                            case HardwareType.BralevoAirV2:
                            case HardwareType.BralevoAirV3:
                            case HardwareType.BralevoAirV4:
                                await PushPage(new DeviceDetailPage(deviceSettingInfo, deviceType));
                                break;
                            case HardwareType.BralevoFlowV1P1:
                            case HardwareType.BralevoFlowV1P2:
                            case HardwareType.BralevoFlowV1P3:
                            case HardwareType.BralevoFlowV1P4:
                                await PushPage(new DeviceDetailPage(deviceSettingInfo, deviceType));

                                break;
                            case HardwareType.BralevoSense:
                                await PushPage(new DeviceDetailPage(deviceSettingInfo, deviceType));
                                break;
                            case HardwareType.BralevoSenseV1:
                            case HardwareType.BralevoSenseV2:
                            case HardwareType.BralevoSenseV3:
                            case HardwareType.BralevoSenseV4:
                                await PushPage(new DeviceDetailPage(deviceSettingInfo, deviceType));
                                break;
                            case HardwareType.Shifter:
                                await PushPage(new DeviceDetailPage(deviceSettingInfo, deviceType));
                                break;
                            // The kinds whose settings DeviceDetailViewModel loads and saves.
                            case HardwareType.Exo:
                            case HardwareType.Sonde1:
                            case HardwareType.Sonde2:
                            case HardwareType.Sonde3:
                            case HardwareType.Sonde4:
                            case HardwareType.Depth_Std:
                            case HardwareType.Depth_400:
                            case HardwareType.Depth_200:
                            case HardwareType.Depth_100:
                            case HardwareType.Conductivity_CT:
                            case HardwareType.Conductivity_CTAODepth:
                            case HardwareType.Conductivity_ODO:
                            case HardwareType.Conductivity_Wiped:
                            case HardwareType.DOO:
                            case HardwareType.ODO:
                                await PushPage(new DeviceDetailPage(deviceSettingInfo, deviceType));
                                break;
                        }
                    });
                });

                IsLoading = false;
            }
        }

        
    }
}
