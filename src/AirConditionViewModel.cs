/*
 * Supplies air-conditioner data for binding: stored devices of the AirCondition1 type, plus mode,
 * fan and temperature choice lists read from persistent storage under fixed keys. Each list getter
 * re-reads storage on every access and returns a new list, so no list is shared between reads. The
 * selected device and the three selected options live only in fields, and their setters raise no
 * change notification. device_1hvac is a plain property bag for one unit's state.
 */
using Dorsaria.Droid;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;


namespace Dorsaria
{
    public class AirConditionViewModel : DeviceInfoViewModelBase
    {
        Device_Info selectedDevice;
        NameValueObject _selectedAirConditionMode;
        NameValueObject _selectedAirAirConditionFan;
        NameValueObject _selectedAirAirConditionTemperature;

        public IList<Device_Info> Devices
        {
            get
            {
                // A null result from storage becomes an empty list, so the filter then yields an
                // empty list instead of failing on null.
                return (SHPersistentStorage.GetDevices() ?? new List<Device_Info>()).Where(x => x.Type == (int)DeviceType.AirCondition1).ToList();
            }
        }

        public Device_Info SelectedDevice
        {
            get => selectedDevice;
            set
            {
                // The same reference is not stored again, and no notification is raised either
                // way.
                if (selectedDevice != value)
                {

                    selectedDevice = value;
                }
            }
        }



        public IList<NameValueObject> AirConditionMode
        {
            get
            {
                var result = new List<NameValueObject>();


                // Entries are copied one by one into result, so callers get their own list rather
                // than the one storage returned.
                var temp = SHPersistentStorage.GetNameValue("Mode");

                foreach (var t in temp)
                    result.Add(t);

                return result;
            }
        }



        public NameValueObject SelectedAirConditionMode
        {
            get => _selectedAirConditionMode;
            set
            {
                if (_selectedAirConditionMode != value)
                {

                    _selectedAirConditionMode = value;
                }
            }
        }


        public IList<NameValueObject> AirConditionFan
        {
            get
            {
                var result = new List<NameValueObject>();

                // Same copy pattern as the mode list, with the "Fan" key.
                var temp = SHPersistentStorage.GetNameValue("Fan");

                foreach (var t in temp)
                    result.Add(t);

                return result;
            }
        }

        public NameValueObject SelectedAirAirConditionFan
        {
            get => _selectedAirAirConditionFan;
            set
            {
                if (_selectedAirAirConditionFan != value)
                {

                    _selectedAirAirConditionFan = value;

                }
            }
        }


        public IList<NameValueObject> AirConditionTemperature
        {
            get
            {
                var result = new List<NameValueObject>();

                // Same copy pattern again, with the "Temperature" key.
                var temp = SHPersistentStorage.GetNameValue("Temperature");

                foreach (var t in temp)
                    result.Add(t);

                return result;
            }
        }

        public NameValueObject SelectedAirAirConditionTemperature
        {
            get => _selectedAirAirConditionTemperature;
            set
            {
                if (_selectedAirAirConditionTemperature != value)
                {

                    _selectedAirAirConditionTemperature = value;

                }
            }
        }




    }


    /// <summary>
    /// Holds one unit's name, protocol, power, mode and fan as strings, and its temperature as a
    /// double.
    /// </summary>
    public class device_1hvac
    {

        public string Name { get; set; }

        public string Protocol { get; set; }

        public string Power { get; set; }

        public string Mode { get; set; }

        public string Fan { get; set; }

        public double Temp { get; set; }

    }
}
