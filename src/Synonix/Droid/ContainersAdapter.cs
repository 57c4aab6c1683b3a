/*
 * Supplies Container items to a spinner. The closed spinner shows a TextView built in code, and
 * the open list inflates the ContainersAdapter layout. Both show only the part of each description
 * before the first '§', taken from the list passed to the constructor.
 */
using Android.Widget;
using Android.Content;
using com.synonix.shared;
using System.Collections.Generic;
using Android.App;
using Android.Views;

namespace Synonix.Droid
{
    public class ContainersAdapter : ArrayAdapter<Container>
    {
        /// <summary>
        /// This is the same list handed to the base ArrayAdapter, and positions index straight into
        /// it.
        /// </summary>
        private IList<Container> containers;
        private Activity cContext;

        public ContainersAdapter(Activity context, int textViewResourceId, IList<Container> containers) :
            base(context, textViewResourceId, containers)
        {
            this.containers = containers;
            cContext = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView textView = new TextView(cContext);
            textView.SetTextColor(Android.Graphics.Color.White);
            textView.SetTextSize(Android.Util.ComplexUnitType.Sp, MainActivity.largeTextSize);
            // Splitting on the character '§' and keeping element 0 turns "Kitchen§§§meta" into
            // "Kitchen". A description without '§' is shown whole.
            textView.Text = containers[position].description.Split("§§§".ToCharArray())[0];
            textView.Gravity = GravityFlags.Center;
            textView.SetSingleLine(true);
            textView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;

            return textView;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            //Dieses Layout wird für die Upper Spinner benutzt
            View view = convertView;
            // Reuses convertView when one is given. Otherwise it inflates without attaching,
            // because the spinner adds the row itself.
            if (view == null)
            {
                LayoutInflater layoutInflater = cContext.LayoutInflater;
                view = layoutInflater.Inflate(Resource.Layout.ContainersAdapter, parent, false);
            }

            Container container = containers[position];
            // A null entry, or a layout without tvConType, leaves the row with whatever text it
            // already had.
            if (container != null)
            {
                TextView descriptionTextView = (TextView)view.FindViewById(Resource.Id.tvConType);
                if (descriptionTextView != null)
                {
                    descriptionTextView.Text = container.description.Split("§§§".ToCharArray())[0];
                    descriptionTextView.SetMaxLines(1);
                }
            }
            return view;
        }
    }
}
