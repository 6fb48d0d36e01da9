/*
 * Drives a garage door with three buttons: the user picks a stored garage device, and a hub
 * message naming that device enables Open, Close and Stop. Each button sets the two power fields
 * of the shared CloudDevice object to an ON/OFF pair and sends it to the sensor hub as JSON.
 * CloudDevice is created only by the hub message handler, so a matching message has to arrive
 * before any button is pressed.
 */
using Dorsaria.Droid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorsaria
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GarageThreeButtons : ContentPage
    {
        device_Garage1 CloudDevice;
        GarageThreeButtonsViewModel _GarageThreeButtonsViewModel;

        public GarageThreeButtons()
        {
            InitializeComponent();

            _GarageThreeButtonsViewModel = new GarageThreeButtonsViewModel();
            BindingContext = _GarageThreeButtonsViewModel;


            // With exactly one garage device it is preselected; with zero or several the user has
            // to choose.
            if (_GarageThreeButtonsViewModel.Devices.Count == 1)
            {
                pickerDevice.SelectedIndex = 0;
            }

            Droid.DorsariaHubClient.hubclient.OnGarageThreeButtonsReceivedMessage += (object sender, Droid.MessageEventArgs args) =>
            {
                var DeviceName = (string)args.Message.SelectToken("name");
                var selected = pickerDevice.SelectedItem as Device_Info;

                // Messages for other devices, or arriving with nothing selected, are ignored; each
                // match replaces CloudDevice with a new object that carries only the name.
                if (selected != null && DeviceName == selected.SystemDeviceName)
                {
                    CloudDevice = new device_Garage1();
                    CloudDevice.Name = DeviceName;
                    // Control changes are queued onto the main thread with
                    // BeginInvokeOnMainThread.
                    Device.BeginInvokeOnMainThread(() => {
                        btnClose.IsEnabled = true;
                        btnOpen.IsEnabled = true;
                        btnStop.IsEnabled = true;
                    });
                }
            };

        }


        private async void OnOpenDoorClicked(object sender, EventArgs e)
        {
            // Open is power1 ON and power2 OFF; Close reverses the pair and Stop sets both OFF.
            CloudDevice.power1 = "ON";
            CloudDevice.power2 = "OFF";

            await SendToHub(CloudDevice);
        }

        private async void OnCloseDoorClicked(object sender, EventArgs e)
        {
            CloudDevice.power1 = "OFF";
            CloudDevice.power2 = "ON";
            await SendToHub(CloudDevice);
        }

        private async void OnStopDoorClicked(object sender, EventArgs e)
        {
            CloudDevice.power1 = "OFF";
            CloudDevice.power2 = "OFF";
            await SendToHub(CloudDevice);
        }

        private async Task SendToHub(device_Garage1 cloudDevice)
        {
            // The payload carries the whole object as JSON, plus its name as SystemDeviceName and
            // the GarageThreeButtons type code.
            SendDataObject _sensorData = new SendDataObject()
            {
                JsonData = Newtonsoft.Json.JsonConvert.SerializeObject(cloudDevice),
                SystemDeviceName = cloudDevice.Name,
                Type = (int)Dorsaria.Droid.DeviceType.GarageThreeButtons
            };

            await Droid.DorsariaHubClient.hubclient.SendToSensorHub(_sensorData);
        }
    }

    public class GarageThreeButtonsViewModel : DeviceInfoViewModelBase
    {
        Device_Info selectedDevice;

        public IList<Device_Info> Devices
        {
            get
            {
                // Same null-to-empty filter as the other view models, keyed on the
                // GarageThreeButtons type.
                return (SHPersistentStorage.GetDevices() ?? new List<Device_Info>()).Where(x => x.Type == (int)DeviceType.GarageThreeButtons).ToList();
            }
        }

        public Device_Info SelectedDevice
        {
            get => selectedDevice;
            set
            {
                if (selectedDevice != value)
                {

                    selectedDevice = value;
                }
            }
        }
    }


    /// <summary>
    /// Serialized whole for the hub; int1 and int2 are never assigned here, so Newtonsoft writes
    /// them as null.
    /// </summary>
    public class device_Garage1
    {
        public string Name { get; set; }
        public string power1 { get; set; }
        public string power2 { get; set; }

        public string int1 { get; set; }
        public string int2 { get; set; }
    }

}
