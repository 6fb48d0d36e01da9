/*
 * Builds a content page in code with a settings icon, a Cyrillic title, and one label centred
 * horizontally that takes the stack layout's spare vertical space.
 */
using Xamarin.Forms;

namespace Dorsaria
{
    public class SettingsPageCS : ContentPage
    {
        public SettingsPageCS()
        {
            Icon = "settings.png";
            Title = "Настройки";
            
            Content = new StackLayout
            {
                Children = {
                    new Label
                    {
                        Text = "Settings go here",
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    }
                }
            };
        }
    }
}
