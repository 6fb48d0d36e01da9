/*
 * Builds a content page in code titled Upcoming, with a label and a Back button; pressing the
 * button removes this page from the navigation stack it was pushed onto.
 */
using System;
using Xamarin.Forms;

namespace Dorsaria
{
    public class UpcomingAppointmentsPageCS : ContentPage
    {
        public UpcomingAppointmentsPageCS()
        {
            Button backButton = new Button
            {
                Text = "Back",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            backButton.Clicked += OnBackButtonClicked;
            Title = "Upcoming";
            Content = new StackLayout
            {
                Children = {
                    new Label
                    {
                        Text = "Upcoming appointments go here",
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    },
                    backButton
                }
            };
        }

        /// <summary>
        /// PopAsync returns to the page below this one in the navigation stack.
        /// </summary>
        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
