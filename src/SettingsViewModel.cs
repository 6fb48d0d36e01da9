/*
 * View model on top of DeviceInfoViewModelBase that exposes the stored appliances and holds which
 * one is picked.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using Xamarin.Forms;

namespace Dorsaria
{
    public class SettingsViewModel : DeviceInfoViewModelBase
    {
        ///Appliance selection
        private Dorsaria.System_Appliance selectedAppliance;
      
        /// <summary>
        /// Queries the database on each read, so each access returns a new list of new objects, or
        /// null if the read fails.
        /// </summary>
        public IList<Dorsaria.System_Appliance> ApplianceList
        {
            get
            {
                return Dorsaria.SHPersistentStorage.GetAppliance();
            }
        }

        public Dorsaria.System_Appliance SelectedAppliance
        {
            get
            {
                return selectedAppliance;
            }
            // System_Appliance does not override Equals, so this compares references; the value is
            // kept in memory only, and nothing is written to the database here.
            set
            {
                //Зададена е стойност и не е първоначална проверка.
                if (selectedAppliance != value)
                {
                    selectedAppliance = value;
                }
            }
        }
       
    }
}
