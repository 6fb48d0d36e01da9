/*
 * Builds a content page in code, titled Today with a today icon, holding one label centred in a
 * stack layout.
 */
using Xamarin.Forms;

namespace Dorsaria
{
    public class TodayPageCS : ContentPage
    {
        public TodayPageCS()
        {
            Icon = "today.png";
            Title = "Today";

            Content = new StackLayout
            {
                Children = {
                    new Label
                    {
                        Text = "Today's appointments go here",
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    }
                }
            };
        }
    }
}
