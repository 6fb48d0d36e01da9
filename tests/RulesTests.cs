/*
 * Checks pieces the app relies on apart from its device pages: the login token, the MQTT
 * connection, and the SHPersistentStorage calls for the user table, app settings, rule name/value
 * lists and appliance selection. Most tests start with Phone.Start(fresh: true), so storage holds
 * only what a launch writes on an empty phone. The MQTT test runs its own broker for the length of
 * the test.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dorsaria.Droid;
using Microsoft.IdentityModel.Tokens;
using MQTTnet.Protocol;
using MQTTnet.Server;
using SQLite;
using Xunit;

namespace Dorsaria.Tests
{
    public class RulesTests
    {
        [Fact]
        public void Token_IsSignedHS256_ForTheUser_ForAnHour()
        {
            // Issuer, audience and key must equal what Token.GenerateToken uses. Lifetime checking
            // stays on by default, so an expired token would be rejected.
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = "example-issuer",
                ValidAudience = "example-issuer",
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("JWT_SIGNING_KEY_PLACEHOLDER")),
            };
            // ValidateToken throws on a bad signature, issuer, audience or lifetime, so reaching
            // the next line already proves all four.
            new JwtSecurityTokenHandler().ValidateToken(Token.GenerateToken(Phone.User), parameters, out SecurityToken validated);
            var token = (JwtSecurityToken)validated;
            Assert.Equal(Phone.User, token.Subject);
            Assert.Equal(SecurityAlgorithms.HmacSha256, token.Header.Alg);
            // The expiry must be one hour away, allowing one minute either side for time spent.
            // For example, a token made now that expires in 60 minutes falls inside 59..61.
            Assert.InRange(token.ValidTo, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
        }

        [Fact]
        public async Task MqttClient_ConnectsWithTheSettingsCredentials_AndSubscribes()
        {
            Phone.Start(fresh: true);
            var subscribed = new TaskCompletionSource<string>();
            var server = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointPort(1883).Build());
            server.ValidatingConnectionAsync += e =>
            {
                // Any other user name or password is refused, so a subscription can only arrive
                // from a client that used the values from AppSettings.
                if (e.UserName != AppSettings.Mqtt_MqttCloudBrokerUserName || e.Password != AppSettings.Mqtt_MqttCloudBrokerPwd)
                    e.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                return Task.CompletedTask;
            };
            // TrySetResult keeps the first subscribed topic and ignores any later ones.
            server.ClientSubscribedTopicAsync += e => { subscribed.TrySetResult(e.TopicFilter.Topic); return Task.CompletedTask; };
            await server.StartAsync();
            try
            {
                await DorsariaMqttClient.ConnectToBrockerAsync();
                // WaitAsync throws a TimeoutException after Phone.Wait (30 seconds) instead of
                // leaving the test hanging.
                Assert.Equal("my/topic", await subscribed.Task.WaitAsync(Phone.Wait));
            }
            finally
            {
                // The broker is stopped even when the assertion fails, which frees port 1883.
                await server.StopAsync();
            }
        }

        [Fact]
        public void CreateDB_KeepsOneUserInThePersonalFolder()
        {
            // The second call must replace the first user. Single() fails on zero rows as well as
            // on two.
            SHPersistentStorage.CreateDB("ivan", "first");
            SHPersistentStorage.CreateDB("maria", "second");
            using var db = new SQLiteConnection(Path.Combine(Phone.Folder, "Documents", "dorsaria.db3"));
            Assert.Equal("maria", db.Table<UserInfo>().Single().Username);
        }

        [Fact]
        public void GetAppSettings_FillsAppSettings_AndFailsWithoutTheFile()
        {
            Phone.Start(fresh: true);
            // Both values are cleared so the assertions prove that GetAppSettings filled them
            // again.
            AppSettings.Tokens_Uri = AppSettings.Init_FirstInit = null;
            Assert.True(SHPersistentStorage.GetAppSettings());
            Assert.Equal("http://localhost:5000", AppSettings.Tokens_Uri);
            Assert.Equal("0", AppSettings.Init_FirstInit);

            // Without the settings file, GetAppSettings returns false rather than throwing.
            File.Delete(Path.Combine(SHPersistentStorage.ExternalStorageDirectory, SHPersistentStorage.DBName));
            Assert.False(SHPersistentStorage.GetAppSettings());
        }

        [Fact]
        public void GetNameValue_TakesTheRuleTypeInAnyCase_AndNothingForAnUnknownName()
        {
            Phone.Start(fresh: true);
            // This loads the device list of the first user's first appliance from the cloud
            // server's data.
            Assert.True(SHPersistentStorage.InsertDevices(Cloud.Server.Data["Users"][0]["Appliances"][0]["Devices"].ToJsonString()));
            // The rule type matches regardless of case ("mode", "FAN"), and the values keep their
            // stored order.
            Assert.Equal(new[] { "cool", "heat", "dry", "auto" }, SHPersistentStorage.GetNameValue("mode").Select(item => item.value));
            Assert.Equal(new[] { "low", "medium", "high", "auto" }, SHPersistentStorage.GetNameValue("FAN").Select(item => item.value));
            // An unknown rule type yields an empty sequence, not null.
            Assert.Empty(SHPersistentStorage.GetNameValue("Humidity"));
        }

        [Fact]
        public void UpdateAppliance_LeavesOnlyThePickedOneSelected()
        {
            Phone.Start(fresh: true);
            var appliances = new List<System_Appliance>
            {
                new System_Appliance { ApplianceID = "a", ApplianceName = "A" },
                new System_Appliance { ApplianceID = "b", ApplianceName = "B" },
                new System_Appliance { ApplianceID = "c", ApplianceName = "C" },
            };
            Assert.True(SHPersistentStorage.InsertAppliance(appliances));
            Assert.True(SHPersistentStorage.UpdateAppliance(new System_Appliance { ApplianceID = "c", ApplianceName = "C" }));
            // Single() also proves that selecting c cleared the Selected flag on a and b.
            Assert.Equal("c", SHPersistentStorage.GetAppliance().Single(a => a.Selected).ApplianceID);
        }
    }
}
