/*
 * Checks the app end to end through the Phone helper, which starts the main page, sends the
 * touches a user would give the text screen, and reads back the tabs, the stored database file and
 * the Settings page's named views. The tests cover the first start, refused and accepted logins,
 * switching appliance and the entries' length limits. The tab order they expect follows the order
 * of the stored devices, because AddDeviceTabs adds one tab for each device kind in that order and
 * Settings is always added last.
 */
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Dorsaria.Tests
{
    public class AppTests
    {
        [Fact]
        public void Start_CopiesSettingsOnce_ThenShowsATabPerStoredDeviceKind()
        {
            var main = Phone.Start(fresh: true);
            Assert.True(File.Exists(Path.Combine(SHPersistentStorage.ExternalStorageDirectory, SHPersistentStorage.DBName)));
            Assert.Equal("SettingsPage", Phone.Tabs(main));

            Phone.LogIn();
            // On a new start after login there is one tab per device kind before Settings, because
            // MainPageCS adds device tabs only when the stored Init_FirstInit is "1".
            Assert.Equal("AirCondition GarageThreeButtons Blind SettingsPage", Phone.Tabs(Phone.Start()));
        }

        [Fact]
        public void LogIn_WithoutOrWithWrongCredentials_IsRefused()
        {
            var main = Phone.Start(fresh: true);
            // The login button is found by its text; tapping it with both entries empty must give
            // the missing-credentials alert.
            Phone.Touch("tap Вход");
            Phone.WaitForAlert("Моля въведете потребител и парола.");

            Phone.Touch($"type entryInput_UserName {Phone.User}");
            Phone.Touch("type entryInput_Password wrong");
            Phone.Touch("tap Вход");
            Phone.WaitForAlert("Неуспешна оторизация. Моля проверете потребителското име и парола.");
            Assert.Equal("SettingsPage", Phone.Tabs(main));
            Assert.Null(SHPersistentStorage.GetRemoteUserInfo());
        }

        [Fact]
        public void LogIn_SyncsTheFirstAppliance_AndSettingsShowIt()
        {
            var main = Phone.LogIn();
            Assert.Equal("AirCondition GarageThreeButtons Blind SettingsPage", Phone.Tabs(main));
            Assert.Equal(Phone.FirstAppliance, SHPersistentStorage.GetAppliance().Single(a => a.Selected).ApplianceID);
            // The password must not appear anywhere in the stored database file.
            Assert.DoesNotContain(Phone.Password, File.ReadAllText(Path.Combine(SHPersistentStorage.ExternalStorageDirectory, SHPersistentStorage.DBName)));

            var settings = Phone.Tab<SettingsPage>(main);
            Assert.Equal(Phone.User, settings.FindByName<Entry>("entryInput_UserName").Text);
            Assert.Equal("Къща София", settings.FindByName<Label>("labelAppliance_Name").Text);
            Assert.Equal(Phone.FirstAppliance, settings.FindByName<Label>("labelAppliance_ID").Text);
            Assert.Equal("2.4.1", settings.FindByName<Label>("labelApplianceVersion").Text);
            Assert.Equal("1.0.0.0", settings.FindByName<Label>("labelVersion").Text);
        }

        [Fact]
        public void ChangeAppliance_ReplacesTheDevices_AndIsKept()
        {
            Phone.LogIn();
            var main = Phone.Start();
            Phone.Tab<SettingsPage>(main);
            Phone.Touch("pick pickerAppliance 1");
            Phone.Touch("tap BtnChangeAppliance");
            // The tabs are polled rather than checked once, because the swap need not be finished
            // when the tap returns.
            Phone.WaitUntil(() => Phone.Tabs(main) == "AirCondition SettingsPage", "the second appliance's tabs");

            var settings = Phone.Tab<SettingsPage>(main);
            // Reads the tabs through the settings page's own parent, to show that it still belongs
            // to the same tabbed page.
            Assert.Equal("AirCondition SettingsPage", Phone.Tabs((MainPageCS)settings.Parent));
            Assert.Equal(Phone.SecondAppliance, settings.FindByName<Label>("labelAppliance_ID").Text);
            Assert.Equal(1, settings.FindByName<Picker>("pickerAppliance").SelectedIndex);
        }

        [Fact]
        public void SettingsEntries_StopAtTheirLengths()
        {
            var settings = (SettingsPage)Phone.Start(fresh: true).Children.Single();
            // Types 35 and 25 characters; the entries must keep only 30 and 20.
            Phone.Touch("type entryInput_UserName " + new string('u', 35));
            Phone.Touch("type entryInput_Password " + new string('p', 25));
            Assert.Equal(30, settings.FindByName<Entry>("entryInput_UserName").Text.Length);
            Assert.Equal(20, settings.FindByName<Entry>("entryInput_Password").Text.Length);
        }
    }
}
