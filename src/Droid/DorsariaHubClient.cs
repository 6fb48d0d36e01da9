/*
 * Holds the app's SignalR connection to the sensor hub and fans incoming device messages out to
 * per-device-type events. The constructor captures the device list, the stored remote user and the
 * selected appliance. Init then registers one handler per non-mobile device name, starts the
 * connection and subscribes the appliance. It falls back to ReconnectToHub when that fails and
 * whenever the connection closes. Pages listen and send through the static hubclient instance, and
 * a reconnect loop ends once hubclient refers to another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Dorsaria.Droid
{
    public class DorsariaHubClient
    {
        public static DorsariaHubClient hubclient;
        /// <summary>
        /// Static and replaced by each Init, so every instance works on the most recently built
        /// connection.
        /// </summary>
        public static HubConnection hubConnection;
        List<Device_Info> DeviceList;
        UserInfo UserInfo;
        System_Appliance SystemAppliance;
        public event EventHandler<MessageEventArgs> OnAirConditionReceivedMessage;
        public event EventHandler<MessageEventArgs> OnGarageDoorReceivedMessage;
        public event EventHandler<MessageEventArgs> OnBlindReceivedMessage;
        public event EventHandler<MessageEventArgs> OnGarageThreeButtonsReceivedMessage;
        public DorsariaHubClient(List<Device_Info> devicelist)
        {
            DeviceList = devicelist;
            UserInfo = SHPersistentStorage.GetRemoteUserInfo();
            // Takes the first appliance flagged Selected; ConnectToHub sends its ApplianceID when
            // subscribing.
            SystemAppliance = SHPersistentStorage.GetAppliance().Where(x => x.Selected == true).FirstOrDefault();
        }

        public async Task Init()
        {
            try
            {
                string signalRServerUrl = $"{AppSettings.Tokens_Uri}/hubs/sensorhub";
                hubConnection = new HubConnectionBuilder().WithUrl(signalRServerUrl, (options) =>
                {
                    options.AccessTokenProvider = () =>
                    {
                        // The provider is asked for a token when connecting, and it generates a
                        // fresh one from the stored username each time.
                        return Task.FromResult(Token.GenerateToken(UserInfo.Username));
                    };
                }).AddNewtonsoftJsonProtocol().Build();

                hubConnection.Closed += async (error) =>
                {
                    await ReconnectToHub();
                };
                if (DeviceList != null)
                {
                    foreach (var item in DeviceList)
                    {
                        if (item.Type == (int)DeviceType.Mobile)
                            continue;

                        // Messages arrive under a method named after the device, and deviceTypeID
                        // picks which event is raised; types outside the four cases are dropped.
                        hubConnection.On<JObject>(item.SystemDeviceName, (message) =>
                        {
                            switch ((int)message.SelectToken("deviceTypeID"))
                            {
                                case (int)SensorAndDevicesTypeInfo.AirconditionRemote:
                                    OnAirConditionReceivedMessage?.Invoke(this, new MessageEventArgs(message));
                                    break;
                                case (int)SensorAndDevicesTypeInfo.GarageDoor:
                                    OnGarageDoorReceivedMessage?.Invoke(this, new MessageEventArgs(message));
                                    break;
                                case (int)SensorAndDevicesTypeInfo.Blind:
                                    OnBlindReceivedMessage?.Invoke(this, new MessageEventArgs(message));
                                    break;
                                case (int)SensorAndDevicesTypeInfo.GarageThreeButtons:
                                    OnGarageThreeButtonsReceivedMessage?.Invoke(this, new MessageEventArgs(message));
                                    break;
                            }
                        });
                    }
                }
                await ConnectToHub();
            }
            catch (Exception)
            {
                await ReconnectToHub();
            }
        }

        /// <summary>
        /// The subscription is invoked only after StartAsync completes, because hub invocations
        /// need a started connection.
        /// </summary>
        async Task ConnectToHub()
        {
            await hubConnection.StartAsync();
            await hubConnection.InvokeAsync(
            "SubscribeAfterMobileLogin", SystemAppliance.ApplianceID);
        }

        /// <summary>
        /// Tries to connect every few seconds while the connection is down, until a newer client takes over.
        /// </summary>
        async Task ReconnectToHub()
        {
            do
            {
                // Waits 0 to 4 whole seconds, since Next(0, 5) excludes 5; a draw of 3, for
                // example, delays 3000 ms.
                await Task.Delay(new Random().Next(0, 5) * 1000);
                if (hubclient != this)
                    return;
                // Connection errors are swallowed so the loop retries while the state is still
                // Disconnected.
                try
                {
                    await ConnectToHub();
                }
                catch (Exception)
                {
                }
            }
            while (hubConnection.State == HubConnectionState.Disconnected);
        }

        /// <summary>
        /// After a failed send, one reconnect and resend is tried only if the connection is
        /// Disconnected, and any further error is swallowed, so callers never see a send failure.
        /// </summary>
        public async Task SendToSensorHub(SendDataObject sendDataObject)
        {
            try
            {
                await hubConnection.InvokeAsync(
                "GetDataFromDevice", sendDataObject);
            }
            catch (Exception ex)
            {
                try
                {
                    if (hubConnection.State == HubConnectionState.Disconnected)
                    {
                        await ConnectToHub();
                        if (hubConnection.State == HubConnectionState.Connected)
                            await hubConnection.InvokeAsync(
                            "GetDataFromDevice", sendDataObject);
                    }
                }
                catch { }
                finally { }
            }
        }
    }
    public class MessageEventArgs
    {
        public JObject Message { get; }

        public MessageEventArgs(JObject message)
        {
            Message = message;
        }
    }
    public class SendDataObject
    {
        public string JsonData { get; set; }
        public string SystemDeviceName { get; set; }
        public int Type { get; set; }
    }
}
