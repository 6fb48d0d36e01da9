/*
 * Supplies the blind page's lists: Devices filters the stored devices to blind-type entries, and
 * BlindPercentList offers the percentages that Save sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorsaria.Droid
{
    public class BlindViewModel : DeviceInfoViewModelBase
    {
        private Device_Info selectedDevice;
        private NameValueObject _selectedBlindPercent;
        public IList<Device_Info> Devices
        {
            get
            {
                // A null stored list yields an empty list, and each get re-reads storage and
                // builds a new list.
                return (SHPersistentStorage.GetDevices() ?? new List<Device_Info>()).Where(x => x.Type == (int)SensorAndDevicesTypeInfo.Blind).ToList();
            }
        }
        public Device_Info SelectedDevice
        {
            get { return selectedDevice; }
            set
            {
                if (selectedDevice != value)
                {
                    selectedDevice = value;
                }
            }
        }
        public IList<NameValueObject> BlindPercentList
        {
            get
            {
                var items = new List<NameValueObject>();
                // Builds eleven entries, 0% to 100% in steps of ten; for example, i = 3 gives name
                // "30%" and value "30", and the value is what the page sends as Percent.
                for (int i = 0; i <= 10; i++)
                {
                    items.Add(new NameValueObject() { name = $"{i * 10}%",value = (i*10).ToString() });
                }
                return items;
            }
        }
        public NameValueObject SelectedBlindPercent
        {
            get { return _selectedBlindPercent; }
            set
            {
                if (_selectedBlindPercent != value)
                {
                    _selectedBlindPercent = value;
                }
            }
        }
    }
}
