/*
 * Drives the app's device tabs end to end against the local cloud server. Each device test starts
 * a second hub client with Phone.Listen before opening the page, so no report is missed. It then
 * logs in and waits until a report enables one of the page's controls. Buttons and pickers are
 * worked through Phone.Touch, and each step passes only once the listener receives a matching
 * report for that device. The last test stops and restarts the cloud to check that reports resume
 * at start-up and after a drop.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dorsaria.Droid;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Dorsaria.Tests
{
    public class DevicePageTests
    {
        [Fact]
        public async Task AirCondition_ShowsTheReport_TogglesPower_AndSendsTheCommand()
        {
            var reports = new List<JObject>();
            // await using disposes the listener connection when the test ends, so it does not stay
            // subscribed while later tests run.
            await using var hub = Phone.Listen(Phone.FirstAppliance, "ac_living_room", reports);
            var page = Phone.OpenAfterAReport<AirCondition>("btnSendCommand");
            var power = page.FindByName<Button>("btnChangeStatus");
            // These selections are what the page shows after the report that enabled
            // btnSendCommand, so they depend on the state the cloud server sends for this device.
            Assert.Equal("cool", ((NameValueObject)page.FindByName<Picker>("pickerMode").SelectedItem).value);
            Assert.Equal("auto", ((NameValueObject)page.FindByName<Picker>("pickerFan").SelectedItem).value);
            Assert.Equal("24", ((NameValueObject)page.FindByName<Picker>("pickerTemperature").SelectedItem).value);
            Assert.Equal("Текуща температура: 26.5", page.FindByName<Label>("Label_SensorTemperature").Text);

            // TapAndWaitForReport clears the list before tapping, so only a report arriving after
            // the tap can satisfy the OFF check.
            Phone.TapAndWaitForReport("btnChangeStatus", reports, r => (string)r["power"] == "OFF");
            Phone.WaitUntil(() => power.Text == "Включи климатика", "the power button's text");

            // The indices match the order asserted in RulesTests: mode 1 gives heat and fan 2
            // gives high, as the final report expects.
            Phone.Touch("pick pickerMode 1");
            Phone.Touch("pick pickerFan 2");
            Phone.Touch("pick pickerTemperature 2");
            // The report must still say OFF, because sending the new settings keeps the power
            // state left by the earlier toggle.
            Phone.TapAndWaitForReport("btnSendCommand", reports,
                r => (string)r["mode"] == "heat" && (string)r["fan"] == "high" && (double)r["temperature"] == 20 && (string)r["power"] == "OFF");
        }

        [Fact]
        public async Task GarageThreeButtons_SendsOpenCloseAndStop()
        {
            var reports = new List<JObject>();
            await using var hub = Phone.Listen(Phone.FirstAppliance, "garage_main", reports);
            Phone.OpenAfterAReport<GarageThreeButtons>("btnStop");

            // Each tuple pairs a button with the expected power1 and power2. Open gives ON/OFF,
            // close gives OFF/ON, and stop turns both OFF.
            foreach (var (button, power1, power2) in new[] { ("btnOpen", "ON", "OFF"), ("btnClose", "OFF", "ON"), ("btnStop", "OFF", "OFF") })
                Phone.TapAndWaitForReport(button, reports, r => (string)r["power1"] == power1 && (string)r["power2"] == power2);
        }

        [Fact]
        public async Task Blind_SendsOpenCloseStopAndThePickedPosition()
        {
            var reports = new List<JObject>();
            await using var hub = Phone.Listen(Phone.FirstAppliance, "blind_bedroom", reports);
            var page = Phone.OpenAfterAReport<Blind>("pickerPercent");

            // Stop is expected to report an empty percent rather than a number.
            foreach (var (button, percent) in new[] { ("btnOpen", "100"), ("btnClose", "0"), ("btnStop", "") })
                Phone.TapAndWaitForReport(button, reports, r => (string)r["percent"] == percent);
            Phone.Touch("pick pickerPercent 3");
            // The save button is only tapped after it turns enabled following the pick; tapping it
            // earlier could send nothing.
            Phone.WaitUntil(() => page.FindByName<Button>("btnSave").IsEnabled, "the save button");
            Phone.TapAndWaitForReport("btnSave", reports, r => (string)r["percent"] == "30");
        }

        [Fact]
        public void Reports_ArriveOnceTheCloudIsBack_AtStartAndAfterADrop()
        {
            // LogIn fills the storage, then the app is launched with the cloud already down, so
            // its first connection attempt has nothing to reach.
            Phone.LogIn();
            Phone.StopCloud();
            Phone.Start();
            var reports = 0;
            // The handler runs off the test thread, so the counter is changed with Interlocked.
            DorsariaHubClient.hubclient.OnAirConditionReceivedMessage += (sender, args) => Interlocked.Increment(ref reports);
            foreach (var after in new[] { "the start", "a drop" })
            {
                // The cloud stays down for six seconds before the count is reset, so any report
                // must come from the restarted cloud. The first pass restarts it after the start;
                // the second restarts it after the StopCloud below.
                Thread.Sleep(6000);
                Interlocked.Exchange(ref reports, 0);
                Phone.StartCloud();
                Phone.WaitUntil(() => reports > 0, $"a report after {after}");
                if (after == "the start")
                    Phone.StopCloud();
            }
        }
    }
}
