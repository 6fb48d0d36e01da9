/*
 * Settings screen that signs the user in to a remote service, stores the credentials and appliance
 * list locally, downloads a JSON device database for one appliance and rebuilds the app around it.
 * The constructor reads the saved user info and system settings once and preselects the appliance
 * flagged Selected. OnAppearing fills the credential entries from that saved user info. Saving
 * runs authorization, then appliance-list sync, then passes the downloaded JSON to
 * GetJsonDBByAppliance. Changing the appliance fetches JSON for the picked appliance and reuses
 * that same method, which stores the devices, replaces the static hub client and rebuilds the
 * parent page's tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Dorsaria.Droid;

namespace Dorsaria
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        SettingsViewModel _SettingsViewModel;
        /// <summary>
        /// Assigned only in the constructor, so after a successful save OnAppearing and
        /// OnChangeApplianceClicked still see the value from when the page was created.
        /// </summary>
        UserInfo _UserInfo;
        System_Settings _SystemSettings;
        public SettingsPage()
        {
            InitializeComponent();

            _SettingsViewModel = new SettingsViewModel();
            BindingContext = _SettingsViewModel;

            _UserInfo = SHPersistentStorage.GetRemoteUserInfo();
            _SystemSettings = SHPersistentStorage.GetSystemSettings();

            if (_UserInfo != null && _SettingsViewModel.ApplianceList.Count > 0)
            {
                // Defaults to 0 when no appliance is Selected. For example, with three appliances
                // and only the second Selected, the loop picks index 1.
                int pickerIndex = 0;
                for (int i = 0; i < _SettingsViewModel.ApplianceList.Count; i++)
                {
                    if (_SettingsViewModel.ApplianceList[i].Selected)
                    {
                        pickerIndex = i;
                        break;
                    }
                }


                pickerAppliance.SelectedIndex = pickerIndex;
                // Uses FirstOrDefault, so with no Selected appliance both labels get null while
                // the picker still shows item 0.
                labelAppliance_ID.Text = _SettingsViewModel.ApplianceList.FirstOrDefault(x => x.Selected)?.ApplianceID;
                labelAppliance_Name.Text = _SettingsViewModel.ApplianceList.FirstOrDefault(x => x.Selected)?.ApplianceName;
            }

            if (_SystemSettings!=null)
            {
                labelApplianceVersion.Text = _SystemSettings.AppVersion;
            }

            // Shows this app assembly's version, separate from the AppVersion in system settings
            // shown above.
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            labelVersion.Text         = assemblyVersion.ToString();
        }

        protected override void OnAppearing()
        {
            if (_UserInfo != null)
            {
                entryInput_UserName.Text = _UserInfo.Username;
                entryInput_Password.Text = _UserInfo.Password;
            }
        }
        async void OnSaveSettingsClicked(object sender, EventArgs e)
        {
            try
            {
                var username = entryInput_UserName.Text;
                var password = entryInput_Password.Text;

                // Rejects null or empty input only; a whitespace-only username or password passes
                // this check.
                if (username == null || password == null || username == "" || password == "")
                {
                    await DisplayAlert("Грешка", "Моля въведете потребител и парола.", "OK");
                    return;
                }

                DorsariaRemoteUserInfo remoteUserInfo;
                // Disposing the loading dialog at the end of the using block hides it before any
                // alert below is shown.
                using (UserDialogs.Instance.Loading("Оторизация ...", null))
                {
                    await Task.Delay(2000);

                    remoteUserInfo = await DorsariaRemoteUserInfo.FirstInit(username, password);
                }
                if (remoteUserInfo == null)
                {
                    await DisplayAlert("Статус", "Неуспешна оторизация. Моля проверете потребителското име и парола.", "OK");
                    return;
                }
                else
                {
                    // Credentials are persisted only after FirstInit returns a non-null result.
                    SHPersistentStorage.SaveRemoteUserInfo(username, password);
                }

                string JsonDB = null;
                using (UserDialogs.Instance.Loading("Синхронизация ...", null))
                {
                    // Thread.Sleep() should never be used in favor of await Task.Delay() - it blocks the entire thread
                    await Task.Delay(2000);

                    var ApplianceList = await DorsariaRemoteUserInfo.GetUserAppliaceList(username, password);
                    if (ApplianceList != null)
                    {
                        // JsonDB stays null if the list is null or the insert fails, and
                        // GetJsonDBByAppliance then shows the sync-failure alert. The JSON is
                        // fetched for the first appliance in the list.
                        if (SHPersistentStorage.InsertAppliance(ApplianceList))
                        {
                            JsonDB = await DorsariaRemoteUserInfo.GetRemoteJsonDB(ApplianceList.FirstOrDefault().ApplianceID, username);
                        }
                    }
                }

                await this.GetJsonDBByAppliance(username, password, JsonDB);
            }
            catch (Exception ex)
            {
                // Any exception is reported to App Center and swallowed, so the user sees no alert
                // for it.
                Crashes.TrackError(ex);
            }
        }

        async Task GetJsonDBByAppliance(string username, string password, String JsonDB)
        {
            if (JsonDB != null)
            {
                if (SHPersistentStorage.InsertDevices(JsonDB))
                {


                    List<Device_Info> listDevice_Info = SHPersistentStorage.GetDevices();

                    // The old connection is stopped, if it is connected, before the static client
                    // is replaced. Otherwise the previous connection would stay open next to the
                    // new one.
                    if (DorsariaHubClient.hubclient != null)
                    {
                        if (DorsariaHubClient.hubConnection.State == HubConnectionState.Connected)
                            await DorsariaHubClient.hubConnection.StopAsync();
                    }
                    DorsariaHubClient.hubclient = new DorsariaHubClient(listDevice_Info);
                    DorsariaHubClient.hubclient.Init();


                    // The page is expected to be hosted in MainPageCS. Its tabs are cleared, one
                    // tab is added per device, and the Settings tab is re-added last.
                    MainPageCS mainPageCS = this.Parent as MainPageCS;
                    mainPageCS.RemoveAllChildrenTabs();
                    mainPageCS.AddDeviceTabs(listDevice_Info);
                    mainPageCS.AddChildrenToTab("SettingsPage");


                    // The first-init flag is updated only after the devices were stored and the UI
                    // rebuilt.
                    SHPersistentStorage.UpdateFirstInit();

                    await DisplayAlert("Статус", "Успешна синхронизация.", "OK");
                }
                else
                {
                    await DisplayAlert("Статус", "Неуспешно записване в база данни.", "OK");
                    return;
                }
            }
            else
                await DisplayAlert("Статус", "Неуспешна синхронизация.", "OK");
        }

        async void OnReloadDBClicked(object sender, EventArgs e)
        {

        }

        async void OnChangeApplianceClicked(object sender, EventArgs e)
        {
            try
            {
                // SelectedItem is null when nothing is picked, and then the method does nothing.
                System_Appliance selectedAppliace = (System_Appliance)pickerAppliance.SelectedItem;
                if (_UserInfo != null && selectedAppliace != null)
                {
                    using (UserDialogs.Instance.Loading("Синхронизация ...", null))
                    {
                        // Thread.Sleep() should never be used in favor of await Task.Delay() - it blocks the entire thread
                        await Task.Delay(2000);
                    }

                    var username = entryInput_UserName.Text;
                    var password = entryInput_Password.Text;
                    // Uses the current entry text, so credentials that were edited but not saved
                    // are used here.
                    String JsonDB = await DorsariaRemoteUserInfo.GetRemoteJsonDB(selectedAppliace.ApplianceID, username);

                    // The appliance is recorded as current whenever JSON came back, even if
                    // storing the devices fails later.
                    if (JsonDB != null)
                        SHPersistentStorage.UpdateAppliance(selectedAppliace);

                    await GetJsonDBByAppliance(username, password, JsonDB);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
