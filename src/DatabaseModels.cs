/*
 * Row types for a local SQLite database accessed through sqlite-net, plus the JSON shapes used to
 * fill it. The Table attribute fixes each table name, and classes without column attributes map
 * each public property to a column of the same name. SHPersistentStorage rebuilds the device, type
 * and system tables from one JSON document deserialized into JsonDBObject, keeps appliances and
 * user credentials in their own tables, and parses sensor control data with the name/value
 * classes.
 */
using System.Collections.Generic;
using SQLite;
using System;

namespace Dorsaria
{
    [Table("UserInfo")]
    public class UserInfo
    {
        /// <summary>
        /// Auto-incremented key: callers insert UserInfo with ID left at 0 and SQLite assigns it.
        /// CreateDB and SaveRemoteUserInfo delete every row before inserting, so after either call
        /// the table holds exactly one user.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("ID")]
        public int ID { get; set; }

        [MaxLength(50)]
        public string Username { get; set; }

        [MaxLength(50)]
        public string Password { get; set; }

        [MaxLength(1000)]
        public string AuthToken { get; set; }
    }

    [Table("Android_Settings")]
    public class Android_Settings
    {
        /// <summary>
        /// No AutoIncrement here, so IDs come from whoever wrote the rows. UpdateFirstInit finds a
        /// row by SettingsName and writes it back through this key.
        /// </summary>
        [PrimaryKey, Column("ID")]
        public int ID { get; set; }

        /// <summary>
        /// GetAppSettings matches this against public property names of AppSettings; rows whose
        /// name has no such property are skipped.
        /// </summary>
        [MaxLength(50)]
        public string SettingsName { get; set; }

        /// <summary>
        /// Stored as text and assigned unchanged, as a string, to the matching AppSettings
        /// property.
        /// </summary>
        [MaxLength(500)]
        public string SettingsValue { get; set; }
    }

    [Table("Device_Info")]
    public class Device_Info
    {
        /// <summary>
        /// Has no key attribute. The shown code only replaces these rows all at once in
        /// InsertDevices and reads them back in GetDevices.
        /// </summary>
        public int ID { get; set; }
        public string DeviceName { get; set; }
        public string SystemDeviceName { get; set; }
        public bool ShowOnDashboard { get; set; }
        public bool AutoSubscribe { get; set; }
        public string ApplianceID { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int UpdatedBy { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int Type { get; set; }
        public int TelemetryPeriod { get; set; }
        public int SuccessRegistration { get; set; }
        public string TypeOfDevice { get; set; }
    }

    [Table("Device_Types")]
    public class Device_Types
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string TemplateName { get; set; }
        public string Note { get; set; }
        public int ValueValidPeriodInMin { get; set; }
        public int GuiWidth { get; set; }
        public int GuiHeight { get; set; }
        public int CommandRetryCount { get; set; }
    }

    [Table("Sensor_Types")]
    public class Sensor_Types
    {
        public int ID { get; set; }
        public int DeviceTypeID { get; set; }
        public string RuleType { get; set; }
        public string SensorName { get; set; }
        public string SensorValueName { get; set; }
        public string JsonSensorValueName { get; set; }
        public int MapRealToVirtual { get; set; }
        /// <summary>
        /// JSON text shaped like RootNameValueObject; GetNameValue deserializes it from the first
        /// row that matches the requested RuleType.
        /// </summary>
        public string SensorControlData { get; set; }
        public string SensorHelpData { get; set; }
        public int SensorCanEdit { get; set; }
        public int UseSensorInRules { get; set; }
    }

    [Table("Device_Typ_ExProperties_Values")]
    public class Device_Typ_ExProperties_Values
    {
        public int ID { get; set; }
        public int TypeID { get; set; }
        public int DeviceID { get; set; }
        public int ExPropertyID { get; set; }
        public string ExPropertyValue { get; set; }
        public string ExPropertyToPropertyName { get; set; }
    }

    [Table("Device_Type_ExProperties")]
    public class Device_Type_ExProperties
    {
        public int ID { get; set; }
        public int TypeID { get; set; }
        public string ExPropertyName { get; set; }
        public string ExPropertyType { get; set; }
        public string ExPropertyGUIControlType { get; set; }
        public string ExPropertyGUIControlData { get; set; }
        public string ExPropertyNote { get; set; }
        public string ExPropertyToPropertyName { get; set; }
    }

    [Table("System_Appliance")]
    public class System_Appliance
    {
        public string ApplianceName { get; set; }

        /// <summary>
        /// String key used by UpdateAppliance: sqlite-net's Update finds the row to change by this
        /// value, so an appliance whose ApplianceID is not stored changes no row.
        /// </summary>
        [PrimaryKey]
        public string ApplianceID { get; set; }
        /// <summary>
        /// InsertAppliance sets this on the first item of a new list, and UpdateAppliance clears it
        /// on every stored row before setting it on the chosen one.
        /// </summary>
        public bool Selected { get; set; }
    }

    [Table("System_Settings")]
    public class System_Settings
    {
        public int ID { get; set; }
        public string AppVersion { get; set; }
    }

    /// <summary>
    /// Property names must match the top-level JSON keys that Json.NET binds by name. InsertDevices
    /// inserts the first five lists without a null check, so those keys must be present;
    /// System_Settings may be absent.
    /// </summary>
    public class JsonDBObject
    {
        public List<Device_Info> Device_Info { get; set; }
        public List<Device_Types> Device_Types { get; set; }
        public List<System_Appliance> System_Appliance { get; set; }
        public List<Device_Typ_ExProperties_Values> Device_Typ_ExProperties_Values { get; set; }
        public List<Device_Type_ExProperties> Device_Type_ExProperties { get; set; }
        public List<Sensor_Types> Sensor_Types { get; set; }
        public List<System_Settings> System_Settings { get; set; }
    }

    public class NameValueObject
    {
        /// <summary>
        /// Lower-case names follow the keys of each entry inside SensorControlData.
        /// </summary>
        public string name { get; set; }
        public string value { get; set; }
    }

    public class RootNameValueObject
    {
        /// <summary>
        /// Null when the parsed JSON has no items key, which GetNameValue then returns as its
        /// result.
        /// </summary>
        public List<NameValueObject> items { get; set; }
    }
}
