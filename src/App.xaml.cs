/*
 * Starts the app by loading stored settings and passing them to the main page, while the lifecycle
 * hooks do nothing. AppSettings is a static holder for token, MQTT broker, first-init and
 * appliance values, readable from anywhere in the app.
 */
using Xamarin.Forms;

namespace Dorsaria
{
	public partial class App : Application
	{
		public App ()
		{
			// Settings are read before MainPage is assigned, so the first page is built with them
			// already loaded.
			var settingsLoaded = SHPersistentStorage.GetAppSettings();

			MainPage = new MainPageCS(settingsLoaded);
		}

		protected override void OnStart () {
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}

	public static class AppSettings
	{
		public static string Tokens_Uri { get; set; }
		public static string Tokens_Key { get; set; }
		public static string Tokens_Issuer { get; set; }
		public static string Tokens_expMin { get; set; }

		public static string Mqtt_MqttCloudBroker { get; set; }
		/// <summary>
		/// Every value here is a string, the port and token lifetime included, so any reader must
		/// parse them.
		/// </summary>
		public static string Mqtt_MqttCloudBrokerPort { get; set; }
		public static string Mqtt_MqttCloudBrokerUserName { get; set; }
		public static string Mqtt_MqttCloudBrokerPwd { get; set; }
		public static string Mqtt_MqttCloudHost { get; set; }
		public static string Mqtt_MqttCloudTopic { get; set; }


		public static string Init_FirstInit { get; set; }

		public static string Appliance_Name { get; set; }
		public static string Appliance_ID { get; set; }
	}
}
