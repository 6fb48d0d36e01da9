/*
 * Builds a code-only page with a tab icon, a fixed title and one placeholder label stacked in its
 * content.
 */
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorsaria
{
    public class AirConditionCS : ContentPage
    {
        public AirConditionCS()
        {
            Icon = "today.png";
            Title = "Климатици";
            var layout = new StackLayout();

            Label header = new Label
            {
                Text = "Today's appointments go here",
            };

            layout.Children.Add(header);
            // The stack becomes the whole page body.
            this.Content = layout;
        }
    }
}
