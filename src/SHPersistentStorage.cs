/*
 * Reads and writes the app's local SQLite data through sqlite-net, opening a new connection for
 * each call and closing it before returning. Most methods use the DBName file under the Android
 * external storage directory, while user credentials go to a file in the personal documents
 * folder. Bulk loads drop and recreate tables before inserting, so each load replaces what was
 * stored. Failures are mostly caught and turned into false or null, except in CreateDB and
 * SaveRemoteUserInfo, which let exceptions through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;
using System.Linq;
using Android.OS;
using Newtonsoft.Json;
using System.Reflection;

namespace Dorsaria
{
    public static class SHPersistentStorage
    {
        public static string DBName = "android_dorsaria_eu.db3";
        /// <summary>
        /// Read once, when the class is first used; every external-storage path below is built from
        /// it.
        /// </summary>
        public static string ExternalStorageDirectory = Android.OS.Environment.ExternalStorageDirectory.ToString();
        /// <summary>
        /// Only UpdateFirstInit takes this lock, so it serializes that method against itself and
        /// not against the other writers here.
        /// </summary>
        static object collisionLock = new object();
        public static bool InitDataBase()
        {
            return true;
        }

        public static bool GetAppSettings()
        {
            string path = Path.Combine(ExternalStorageDirectory, DBName);

            // A missing file means no settings were stored yet; returning here avoids opening a
            // connection, which by default would create an empty database file.
            if (!System.IO.File.Exists(path))
                return false;

            try
            {
                SQLiteConnection settingsCon = new SQLiteConnection(path, true);

                foreach (var SetRow in settingsCon.Table<Android_Settings>())
                {
                    // SetValue assigns the row's string through reflection, so a property that is
                    // not of type string throws, the catch returns false, and the rows after it
                    // are not applied.
                    PropertyInfo PropInfo = typeof(AppSettings).GetProperty(SetRow.SettingsName);
                    if(PropInfo != null)
                        PropInfo.SetValue(typeof(AppSettings), SetRow.SettingsValue);
                }

                settingsCon.Close();
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        public static void CreateDB(string Username, string Password)
        {
            // Writes dorsaria.db3 in the documents folder, a different file from the DBName file
            // that GetRemoteUserInfo reads and SaveRemoteUserInfo writes.
            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "dorsaria.db3");

            SQLiteConnection userinfoCon = new SQLiteConnection(path, true);
            userinfoCon.CreateTable<UserInfo>();
            userinfoCon.DeleteAll<UserInfo>();

            UserInfo user = new UserInfo();
            user.Username = Username;
            user.Password = Password;
            user.AuthToken = "3";

            userinfoCon.Insert(user);

            userinfoCon.Close();

            // Reopens the file and writes every stored row's ID and AuthToken to the console.
            userinfoCon = new SQLiteConnection(path, true);

            foreach (var user1 in userinfoCon.Table<UserInfo>())
            {
                System.Console.WriteLine($"{user1.ID} {user1.AuthToken}");
            }

            userinfoCon.Close();
        }

        public static List<System_Appliance> GetAppliance()
        {
            List<System_Appliance> applianceList = new List<System_Appliance>();
            try
            {
                string path = Path.Combine(ExternalStorageDirectory, DBName);

                SQLiteConnection applianceCon = new SQLiteConnection(path, true);
                applianceList = applianceCon.Table<System_Appliance>().ToList();
                applianceCon.Close();
            }
            catch
            {
                // Any failure, for example a table that does not exist yet, yields null, while an
                // empty table yields an empty list.
                return null;
            }
            return applianceList;
        }

        public static bool InsertAppliance(List<System_Appliance> applianceList)
        {
            try
            {
                // A null list throws here before any table is dropped, so the method returns false
                // with the stored appliances untouched.
                if (applianceList.Count > 0)
                {
                    applianceList[0].Selected = true;
                }

                string path = Path.Combine(ExternalStorageDirectory, DBName);

                SQLiteConnection applianceCon = new SQLiteConnection(path, true);
                // Dropping and recreating replaces all stored appliances; passing true to
                // InsertAll inserts the whole list in one transaction, and an empty list leaves an
                // empty table.
                applianceCon.DropTable<System_Appliance>();
                applianceCon.CreateTable<System_Appliance>();

                applianceCon.InsertAll(applianceList, true);

                applianceCon.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool UpdateAppliance(System_Appliance appliance)
        {
            try
            {
                string path = Path.Combine(ExternalStorageDirectory, DBName);

                SQLiteConnection applianceCon = new SQLiteConnection(path, true);
                // GetAppliance opens its own connection to the same file while this one is open;
                // if it returns null, the loop below throws and the method returns false.
                List<System_Appliance> applianceList = GetAppliance();

                foreach (System_Appliance item in applianceList)
                {
                    item.Selected = false;
                }

                // Every row is cleared before the chosen one is set, so at most the passed
                // appliance ends up selected; Update matches it by ApplianceID.
                applianceCon.UpdateAll(applianceList);

                appliance.Selected = true;
                applianceCon.Update(appliance);

                applianceCon.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static List<Device_Info> GetDevices()
        {
            List<Device_Info> deviceList = new List<Device_Info>();
            try
            {
                string path = Path.Combine(ExternalStorageDirectory, DBName);

                SQLiteConnection nextDevicesCon = new SQLiteConnection(path, true);
                deviceList = nextDevicesCon.Table<Device_Info>().ToList();
                nextDevicesCon.Close();
            }
            catch
            {
                return null;
            }
            return deviceList;
        }

        public static bool InsertDevices(string JsonDB)
        {
            try
            {
                // A null list among the first five makes InsertAll throw after the tables have
                // been dropped, and the method returns false.
                JsonDBObject JDal = JsonConvert.DeserializeObject<JsonDBObject>(JsonDB);

                string path = Path.Combine(ExternalStorageDirectory, DBName);

                SQLiteConnection nextDevicesCon = new SQLiteConnection(path, true);
                // All six tables are dropped before any is recreated, so the load replaces the
                // earlier device data rather than merging with it.
                nextDevicesCon.DropTable<Device_Info>();
                nextDevicesCon.DropTable<Device_Types>();
                nextDevicesCon.DropTable<Sensor_Types>();
                nextDevicesCon.DropTable<Device_Type_ExProperties>();
                nextDevicesCon.DropTable<Device_Typ_ExProperties_Values>();
                nextDevicesCon.DropTable<System_Settings>();

                nextDevicesCon.CreateTable<Device_Info>();
                nextDevicesCon.InsertAll(JDal.Device_Info, true);

                nextDevicesCon.CreateTable<Device_Types>();
                nextDevicesCon.InsertAll(JDal.Device_Types, true);

                nextDevicesCon.CreateTable<Sensor_Types>();
                nextDevicesCon.InsertAll(JDal.Sensor_Types, true);

                nextDevicesCon.CreateTable<Device_Type_ExProperties>();
                nextDevicesCon.InsertAll(JDal.Device_Type_ExProperties, true);

                nextDevicesCon.CreateTable<Device_Typ_ExProperties_Values>();
                nextDevicesCon.InsertAll(JDal.Device_Typ_ExProperties_Values, true);

                // When the JSON omits System_Settings, the dropped table is not recreated, and
                // GetSystemSettings then fails on the missing table and returns null.
                if (JDal.System_Settings != null)
                {
                    nextDevicesCon.CreateTable<System_Settings>();
                    nextDevicesCon.InsertAll(JDal.System_Settings, true);
                }

                nextDevicesCon.Close();
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }
    
        public static UserInfo GetRemoteUserInfo()
        {
            UserInfo user = new UserInfo();
            try
            {
                
                // Uses the documents-folder copy of DBName, the same file SaveRemoteUserInfo
                // writes.
                string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), DBName);

                SQLiteConnection userInCon = new SQLiteConnection(path, true);

                // Null when there is no user row; a read that throws, for example before the table
                // exists, also returns null.
                user = userInCon.Table<UserInfo>().FirstOrDefault();

                userInCon.Close();
                  
            }
            catch (Exception e)
            {
                return null;
            }
            return user;
        }

        public static void SaveRemoteUserInfo(string Username, string Password)
        {

            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), DBName);

            SQLiteConnection userInCon = new SQLiteConnection(path, true);
            // Creates the table on first use, then deletes every row so this user is the only one;
            // AuthToken stays unset.
            userInCon.CreateTable<UserInfo>();

            userInCon.DeleteAll<UserInfo>();

            UserInfo actuser = new UserInfo();
            actuser.Username = Username;
            actuser.Password = Password;

            userInCon.Insert(actuser);
            userInCon.Close();
        }

        public static bool UpdateFirstInit()
        {
            try
            {
                lock (collisionLock)
                {
                    string path = Path.Combine(ExternalStorageDirectory, DBName);

                    SQLiteConnection settingsCon = new SQLiteConnection(path, true);
                    // With no Init_FirstInit row, FirstOrDefault gives null, the next line throws,
                    // and the method returns false; leaving the lock block by an exception still
                    // releases the lock.
                    Android_Settings firstInitSetting = settingsCon.Table<Android_Settings>().Where(x => x.SettingsName == "Init_FirstInit").FirstOrDefault();
                    firstInitSetting.SettingsValue = "1";

                    settingsCon.Update(firstInitSetting);

                    settingsCon.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static List<NameValueObject> GetNameValue(string Name)
        {
            List<NameValueObject> jsonList = new List<NameValueObject>();
            try
            {
                string path = Path.Combine(ExternalStorageDirectory, DBName);

                SQLiteConnection sensorTypesCon = new SQLiteConnection(path, true);
                // Keeps sensor types whose DeviceTypeID equals
                // SensorAndDevicesTypeInfo.AirconditionRemote and whose RuleType equals Name
                // ignoring case, so Name "Mode" matches RuleType "mode".
                List<Sensor_Types> sensorTypes = sensorTypesCon.Table<Sensor_Types>().
                                                                Where(x => x.DeviceTypeID == (int)Droid.SensorAndDevicesTypeInfo.AirconditionRemote).
                                                                Where(x => x.RuleType.ToLower() == Name.ToLower()).
                                                                ToList();
                sensorTypesCon.Close();
                // Only the first match is used; with no match the empty list is returned, and
                // malformed SensorControlData makes deserialization throw, which returns null.
                if (sensorTypes != null && sensorTypes.Count > 0)
                {
                   jsonList = JsonConvert.DeserializeObject<RootNameValueObject>(sensorTypes[0].SensorControlData).items;
                }
            }
            catch
            {
                return null;
            }
            return jsonList;
        }

        public static System_Settings GetSystemSettings()
        {
            System_Settings sysSettings = new System_Settings();
            try
            {
                string path = Path.Combine(ExternalStorageDirectory, DBName);

                SQLiteConnection systemSettingsCon = new SQLiteConnection(path, true);
                // FirstOrDefault gives null on an empty table; a missing table throws and also
                // returns null.
                sysSettings = systemSettingsCon.Table<System_Settings>().FirstOrDefault();
                systemSettingsCon.Close();
            }
            catch (Exception e)
            {
                return null;
            }
            return sysSettings;
        }
    }
}
