/*
 * Drives a page for controlling one blind. The user picks a blind device, and the controls stay
 * disabled until the hub reports a message whose name matches it. That message creates the
 * device_Blind that the Open, Close, Stop and Save handlers set a percentage on. SendToHub then
 * serializes it and hands it to the shared hub client. Changing the device disables the controls
 * again and clears the chosen percentage, so each selection waits for a fresh hub message.
 */
using System;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorsaria.Droid
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Blind : ContentPage
    {
        device_Blind CloudDevice;
        BlindViewModel _BlindViewModel;
        public Blind()
        {
            InitializeComponent();
            _BlindViewModel = new BlindViewModel();
            BindingContext = _BlindViewModel;
            // This selection happens before the SelectedIndexChanged handler below is attached, so
            // that handler does not run for it.
            if (_BlindViewModel.Devices.Count == 1)
                pickerDevice.SelectedIndex = 0;

            // Runs for every blind message the hub raises, and only a name matching the selected
            // device enables the controls; the UI changes are posted to the main thread because
            // this runs in the hub's callback.
            DorsariaHubClient.hubclient.OnBlindReceivedMessage += (sender, args) =>
            {
                string name = (string)args.Message.SelectToken("name");
                var selectedDevice = (Device_Info)pickerDevice.SelectedItem;
                if (selectedDevice != null && name == selectedDevice.SystemDeviceName)
                {
                    CloudDevice = new device_Blind();
                    CloudDevice.Name = name;

                    Device.BeginInvokeOnMainThread(() => {
                        btnClose.IsEnabled = true;
                        btnOpen.IsEnabled = true;
                        btnStop.IsEnabled = true;
                        pickerPercent.IsEnabled = true;
                    });
                }
            };

            pickerDevice.SelectedIndexChanged += (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    btnClose.IsEnabled = false;
                    btnOpen.IsEnabled = false;
                    btnStop.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    pickerPercent.IsEnabled = false;
                    pickerPercent.SelectedItem = null;

                });
            };

            pickerPercent.SelectedIndexChanged += (sender, args) =>
            {
                // Clearing the selection leaves SelectedItem null, so Save is enabled only once a
                // percentage is actually chosen.
                if (pickerPercent.SelectedItem != null)
                    Device.BeginInvokeOnMainThread(() => { btnSave.IsEnabled = true; });
            };
        }
        async void OnOpenClicked(object sender, EventArgs e)
        {
            CloudDevice.Percent = "100";
            await SendToHub(CloudDevice);
        }

        async void OnCloseClicked(object sender, EventArgs e)
        {
            CloudDevice.Percent = "0";
            await SendToHub(CloudDevice);
        }

        async void OnStopClicked(object sender, EventArgs e)
        {
            // Stop is sent as an empty Percent, unlike "0" for Close and "100" for Open.
            CloudDevice.Percent = "";
            await SendToHub(CloudDevice);
        }

        async void OnSaveClicked(object sender, EventArgs e)
        {
            CloudDevice.Percent = ((NameValueObject)pickerPercent.SelectedItem).value;
            await SendToHub(CloudDevice);
        }
        /// <summary>
        /// Wraps the blind's JSON in a SendDataObject addressed by the device name and tagged with
        /// the Blind type value.
        /// </summary>
        async Task SendToHub(device_Blind cloudDevice)
        {
            SendDataObject mysensorHubCloudMessage = new SendDataObject();
            mysensorHubCloudMessage.JsonData = JsonConvert.SerializeObject(cloudDevice);
            mysensorHubCloudMessage.SystemDeviceName = cloudDevice.Name;
            mysensorHubCloudMessage.Type = (int)SensorAndDevicesTypeInfo.Blind;
            await DorsariaHubClient.hubclient.SendToSensorHub(mysensorHubCloudMessage);
        }
    }
}
