/*
 * Spinner adapter over a list of strings that treats position 0 as a placeholder: that item cannot
 * be chosen and shows as an empty row in the drop-down. GetView builds a new centred, single-line
 * TextView for the closed spinner and, for the efficiency spinner, cuts each chosen entry to its
 * first two characters. GetDropDownView inflates a row layout and colours one fixed entry
 * differently.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Newtonsoft.Json;
using Synonix.Droid;
using Android.Graphics;
using System.Collections.Generic;
using Android.Views.InputMethods;
using Android.Text;
using static Android.Widget.RadioGroup;
using Android.Content;
using Newtonsoft.Json.Linq;

namespace Synonix.Droid
{
	public class MetadataAdapter : ArrayAdapter<string>
	{
		/// <summary>
		/// The same list given to the base ArrayAdapter; both view methods read entries from it by
		/// position.
		/// </summary>
		IList<string> list;
		Activity cContext;

		public MetadataAdapter(Activity context, int textViewResourceID, IList<string> list) : base(context, textViewResourceID, list)
		{
			this.list = list;
			cContext = context;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// convertView is ignored, so every call creates a new TextView; MetaFacilityFragment
			// depends on this view being a TextView when it reads the selected text.
			TextView view = new TextView(cContext);
			view.Tag = position;
			view.SetTextColor(Color.Black);
			view.SetTextSize(ComplexUnitType.Sp, MainActivity.largeTextSize);

			// parent.Id identifies the spinner. For "B set as 50 ..." Remove(2) leaves "B ", and
			// for "A+ ..." it leaves "A+"; the placeholder at position 0 is shown in full.
			if (parent.Id.Equals(Resource.Id.editEfficiencySpinner) && !position.Equals(0)){
				view.Text = list[position].ToString().Remove(2);
			}else{
				view.Text = list[position].ToString();
			}

			// The replacement is checked against the displayed text, after any shortening.
			if (view.Text.Equals("Add a new appliance")){
				view.Text = "Please choose";
			}

			view.Gravity = GravityFlags.Center;
			view.SetSingleLine();
			view.Ellipsize = TextUtils.TruncateAt.End;
		
			return view;
		}

		public override bool IsEnabled(int position)
		{
			// Disables the placeholder so it cannot be picked from the drop-down.
			if (position.Equals(0)){
				return false;
			}
			return true;
		}

		public override View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			View dropdownView = convertView;

			// Reuses a recycled row when one is passed in; otherwise inflates
			// MeterApplianceListElement without attaching it to parent.
			if (dropdownView == null){
				LayoutInflater dropdownInflater = cContext.LayoutInflater;
				dropdownView = dropdownInflater.Inflate(Resource.Layout.MeterApplianceListElement, parent, false);
			}

			string item = list[position];
			if (list != null){
				TextView meterApplianceName = (TextView)dropdownView.FindViewById(Resource.Id.meterAppliance);

				System.Console.WriteLine(item);	
				if (item.Equals("Add a new appliance")){
					meterApplianceName.SetTextColor(Android.Graphics.Color.ParseColor("#008739"));
				}else{
					meterApplianceName.SetTextColor(Android.Graphics.Color.Black);
				}

				if (meterApplianceName != null){
					meterApplianceName.Text = item;
					meterApplianceName.SetMaxLines(2);
				}
				// Blanks the placeholder row and limits it to zero lines, overriding the text and
				// line count set just above.
				if (position.Equals(0)){
					meterApplianceName.Text = "";
					meterApplianceName.SetMaxLines(0);
				}
			}
			return dropdownView;
		}
	}
}
