using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Dorsaria.Droid;

namespace Dorsaria
{
    /// <summary>
    /// The app's tabs: one per stored device kind once a sync has run, and Settings.
    /// </summary>
    public class MainPageCS : TabbedPage
    {
        public MainPageCS(bool settingsLoaded)
        {
            if (settingsLoaded && AppSettings.Init_FirstInit == "1")
            {
                List<Device_Info> listDevice_Info = SHPersistentStorage.GetDevices();
                DorsariaHubClient.hubclient = new DorsariaHubClient(listDevice_Info);
                DorsariaHubClient.hubclient.Init();

                AddDeviceTabs(listDevice_Info);
            }
            AddChildrenToTab("SettingsPage");
        }

        /// <summary>
        /// Adds a tab for each kind of the devices, in their order.
        /// </summary>
        public void AddDeviceTabs(List<Device_Info> listDevice_Info)
        {
            foreach (var item in listDevice_Info ?? new List<Device_Info>())
            {
                switch (item.Type)
                {
                    case (int)DeviceType.AirCondition1:
                        AddChildrenToTab("AirCondition");
                        break;
                    case (int)SensorAndDevicesTypeInfo.GarageDoor:
                        AddChildrenToTab("GarageDoor");
                        break;
                    case (int)SensorAndDevicesTypeInfo.Blind:
                        AddChildrenToTab("Blind");
                        break;
                    case (int)DeviceType.GarageThreeButtons:
                        AddChildrenToTab("GarageThreeButtons");
                        break;
                }
            }
        }

        public void RemoveAllChildrenTabs()
        {
            Children.Clear();
        }

        /// <summary>
        /// Adds the page of that name unless its tab is there; a name with no page adds nothing.
        /// </summary>
        public void AddChildrenToTab(string name)
        {
            if (Children.Any(page => page.GetType().Name == name))
                return;
            switch (name)
            {
                case "AirCondition":
                    Children.Add(new AirCondition());
                    break;
                case "Blind":
                    Children.Add(new Droid.Blind());
                    break;
                case "GarageThreeButtons":
                    Children.Add(new GarageThreeButtons());
                    break;
                case "SettingsPage":
                    Children.Add(new SettingsPage());
                    break;
            }
        }
    }
}
