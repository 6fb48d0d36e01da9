/*
 * Lets the user pick an air conditioner, shows the state reported for it over the hub, and sends
 * changed settings back. Changing the selected device disables the controls until a state message
 * whose name matches that device arrives. That message rebuilds CloudDevice and fills the pickers
 * from it. Both buttons then overwrite CloudDevice from the current picker values and send it
 * serialized as JSON; the status button also flips Power. Neither button does anything until at
 * least one matching state message has set CloudDevice.
 */
using Dorsaria.Droid;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorsaria
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AirCondition : ContentPage
    {
        /// <summary>
        /// Last state received for a selected device; null until the first matching hub message,
        /// and both click handlers return early while it is null.
        /// </summary>
        device_1hvac CloudDevice;
        AirConditionViewModel _AirConditionViewModel;
        public AirCondition()
        {
            InitializeComponent();
            _AirConditionViewModel = new AirConditionViewModel();
            BindingContext = _AirConditionViewModel;
            // With exactly one device it is preselected; with several, the user must choose before
            // any state message can match.
            if (_AirConditionViewModel.Devices.Count == 1)
            {
                pickerAirCondition.SelectedIndex = 0;
            }

            // Switching devices disables every control and hides the sensor label, so the previous
            // device's values cannot be sent until the new device reports its own state.
            pickerAirCondition.SelectedIndexChanged += (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnChangeStatus.IsEnabled = false;
                    btnSendCommand.IsEnabled = false;
                    pickerMode.IsEnabled = false;
                    pickerFan.IsEnabled = false;
                    pickerTemperature.IsEnabled = false;
                    Label_SensorTemperature.IsVisible = false;
                });
            };

            // Messages for any device other than the one currently selected are ignored by
            // comparing their "name" with its SystemDeviceName.
            DorsariaHubClient.hubclient.OnAirConditionReceivedMessage += (object sender, MessageEventArgs args) =>
            {
                var answer = args.Message;
                string name = (string)answer.SelectToken("name");
                var selectedDevice = (Device_Info)(pickerAirCondition.SelectedItem);
                if (selectedDevice != null && name == selectedDevice.SystemDeviceName)
                {
                    try
                    {
                        // A new object per message replaces the earlier state wholesale rather
                        // than merging fields.
                        CloudDevice = new device_1hvac();
                        CloudDevice.Name = name;
                        CloudDevice.Fan = (string)answer.SelectToken("fan");
                        CloudDevice.Mode = (string)answer.SelectToken("mode");
                        // The explicit double cast throws if "temperature" is missing or not
                        // numeric; the empty catch then skips the UI update, so the controls stay
                        // disabled.
                        CloudDevice.Temp = (double)answer.SelectToken("temperature");
                        CloudDevice.Protocol = (string)answer.SelectToken("protocol");
                        CloudDevice.Power = (string)answer.SelectToken("power");
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            btnChangeStatus.IsEnabled = true;
                            btnSendCommand.IsEnabled = true;
                            pickerMode.IsEnabled = true;
                            pickerFan.IsEnabled = true;
                            pickerTemperature.IsEnabled = true;

                            if (CloudDevice.Power == "OFF")
                            {
                                btnChangeStatus.Text = "Включи климатика";
                            }
                            else
                            {
                                btnChangeStatus.Text = "Изключи климатика";
                            }

                            // FirstOrDefault yields null when no item value matches, leaving that
                            // picker unselected, which makes the buttons' casts fail later.
                            pickerFan.SelectedItem = ((List<NameValueObject>)(pickerFan.ItemsSource)).FirstOrDefault(c => c.value == CloudDevice.Fan);
                            pickerMode.SelectedItem = ((List<NameValueObject>)(pickerMode.ItemsSource)).FirstOrDefault(c => c.value == CloudDevice.Mode);
                            // Temperature is matched by text: a Temp of 22.0 becomes "22", so an
                            // item valued "22.0" would not be selected.
                            pickerTemperature.SelectedItem = ((List<NameValueObject>)(pickerTemperature.ItemsSource)).FirstOrDefault(c => c.value == CloudDevice.Temp.ToString());


                            // Sensor temperature is optional; the label is shown only when the
                            // token is present and parses as a double, and it displays the raw
                            // string.
                            string temp = (string)answer.SelectToken("sensor_temperature");
                            if (temp != null)
                            {

                                double humanValue;
                                if (double.TryParse(temp, out humanValue))
                                {
                                    Label_SensorTemperature.IsVisible = true;
                                    Label_SensorTemperature.Text = "Текуща температура: " + temp;
                                }
                            }
                        });
                    }
                    catch (Exception)
                    {
                    }
                }
            };

        }


        /// <summary>
        /// Sends the current picker settings with Power inverted from the last known state.
        /// </summary>
        private async void OnChangeStatusClicked(object sender, EventArgs e)
        {
            if (CloudDevice != null)
            {
                try
                {
                    // If any picker has no selection these casts throw, the exception is swallowed
                    // and nothing is sent.
                    CloudDevice.Name = ((Device_Info)(pickerAirCondition.SelectedItem)).SystemDeviceName;
                    CloudDevice.Fan = ((NameValueObject)(pickerFan.SelectedItem)).value;
                    CloudDevice.Mode = ((NameValueObject)(pickerMode.SelectedItem)).value;
                    CloudDevice.Temp = Convert.ToDouble(((NameValueObject)(pickerTemperature.SelectedItem)).value);
                    // Any Power value other than "ON", null included, is turned into "ON".
                    if (CloudDevice.Power == "ON")
                    {
                        CloudDevice.Power = "OFF";
                    }
                    else
                    {
                        CloudDevice.Power = "ON";
                    }

                    // The whole CloudDevice is the payload, tagged with the device name and the
                    // AirCondition1 type.
                    SendDataObject dataObject = new SendDataObject
                    {
                        JsonData = JsonConvert.SerializeObject(this.CloudDevice),
                        SystemDeviceName = CloudDevice.Name,
                        Type = (int)DeviceType.AirCondition1
                    };
                    await DorsariaHubClient.hubclient.SendToSensorHub(dataObject);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sends the picker settings while keeping Power as last reported.
        /// </summary>
        private async void OnSendCommandClicked(object sender, EventArgs e)
        {
            if (CloudDevice != null)
            {
                try
                {
                    CloudDevice.Name = ((Device_Info)(pickerAirCondition.SelectedItem)).SystemDeviceName;
                    CloudDevice.Fan = ((NameValueObject)(pickerFan.SelectedItem)).value;
                    CloudDevice.Mode = ((NameValueObject)(pickerMode.SelectedItem)).value;
                    CloudDevice.Temp = Convert.ToDouble(((NameValueObject)(pickerTemperature.SelectedItem)).value);

                    SendDataObject dataObject = new SendDataObject
                    {
                        JsonData = JsonConvert.SerializeObject(this.CloudDevice),
                        SystemDeviceName = CloudDevice.Name,
                        Type = (int)DeviceType.AirCondition1
                    };
                    await DorsariaHubClient.hubclient.SendToSensorHub(dataObject);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
