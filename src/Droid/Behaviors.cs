/*
 * Keeps an Entry's text to at most MaxLength characters by hooking its TextChanged event on attach
 * and unhooking it on detach.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dorsaria.Droid
{
    class CommonBehavior
    {
        public CommonBehavior() { }

    }
	public class EntryLengthValidatorBehavior : Behavior<Entry>
	{
		public int MaxLength { get; set; }

		protected override void OnAttachedTo(Entry bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.TextChanged += OnEntryTextChanged;
		}

		protected override void OnDetachingFrom(Entry bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.TextChanged -= OnEntryTextChanged;
		}

		void OnEntryTextChanged(object sender, TextChangedEventArgs e)
		{
			Entry entry = (Entry)sender;
			if (entry.Text.Length > MaxLength)
			{
				string entryText = entry.Text;
				// Only the last character is dropped, but assigning Text raises TextChanged again,
				// so longer text is trimmed one character per call until it fits.
				entryText = entryText.Remove(entryText.Length - 1);
				entry.Text = entryText;
			}
		}
	}
}
