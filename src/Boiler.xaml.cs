/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time, with start and stop
 * click handlers.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;

namespace Dorsaria
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Boiler : ContentPage
	{	
		public Boiler ()
		{
			// Builds the controls from the XAML, so it must run before any named element is used.
			InitializeComponent ();
		}

		async void btnStartClicked(object sender, EventArgs e)
		{

		}

		async void btnStopClicked(object sender, EventArgs e)
		{

		}
	}
}
