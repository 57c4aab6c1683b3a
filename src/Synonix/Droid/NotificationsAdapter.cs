/*
 * Backs the alerts ListView with a caller-supplied list of DNotification entries. Each row shows
 * the local start time, title and body. Rows share the NotificationListItem layout and reuse a
 * recycled view when the list offers one. The row matching NotificationsFragment.selectedItem gets
 * a grey background, so the fragment calls NotifyDataSetChanged after changing that field to
 * redraw the highlight.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using com.synonix.shared;
using Android.Util;
using Android.App;

namespace Synonix.Droid
{
       
    public class NotificationsAdapter : BaseAdapter<DNotification>
    {
        /// <summary>
        /// Held by reference exactly as passed in. The adapter reads it but never changes it.
        /// </summary>
        private readonly IList<DNotification> receivedNotifications;
        private readonly Activity context;

        public NotificationsAdapter(Activity context, IList<DNotification> receivedNotifications) 
        {
            this.receivedNotifications = receivedNotifications;
            this.context = context;
           
        }

        public override long GetItemId(int position)
        {
            // Ids are plain positions, so an entry's id shifts when a newer alert is inserted
            // ahead of it.
            return position;
        }

        public override DNotification this[int position]
        {
            get { return receivedNotifications[position]; }
        }

        public override int Count
        {
            get { return receivedNotifications.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                //pay attention to ViewGroup parameter null or not, xamarin autocompletion chose null
                view = context.LayoutInflater.Inflate(Resource.Layout.NotificationListItem, null);
            }

            TextView notificationView = view.FindViewById<TextView>(Resource.Id.notification_text);

            // Converts 1 dp and 5 dp to pixels for this screen. For example, at density 2 they
            // become 2 and 10 pixels.
            float BORDER_WIDTH = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, context.Resources.DisplayMetrics);
            float RADIUS = TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, context.Resources.DisplayMetrics);

            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetStroke((int)BORDER_WIDTH, Color.Transparent);
            // Eight values, an x and a y radius for each corner, so all four corners get the same
            // rounding.
            float[] outerRadii = { RADIUS, RADIUS, RADIUS, RADIUS, RADIUS, RADIUS, RADIUS, RADIUS };
            gradientDrawable.SetCornerRadii(outerRadii);

            // Reads the static selectedItem from NotificationsFragment, which starts at 0 and
            // changes on each item click.
            if (position == NotificationsFragment.selectedItem)
            {
                gradientDrawable.SetColor(Color.ParseColor("#FFe0e0e0"));
            }
            else
            {
                gradientDrawable.SetColor(Color.White);
            }
            notificationView.Background = gradientDrawable;

            // startTime is stored as text. Convert.ToInt64 turns null into 0 and throws on
            // non-numeric text.
            long time = System.Convert.ToInt64(receivedNotifications[position].startTime);
            var localTime = CalendarUtils.ConvertUnixTimeStamp(time,false).ToLocalTime();
            // Day/month/two-digit year, then the hour without a leading zero and two-digit
            // minutes.
            string formattedDate = string.Format("{0:dd/MM/yy H:mm}", localTime);

            notificationView.Text = formattedDate + " - " + receivedNotifications[position].title + " - " 
                                   + receivedNotifications[position].body;

            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            DNotification alert = receivedNotifications[position];
            if (view == null)
            {
                LayoutInflater inflater = this.context.LayoutInflater;
                // Unlike GetView, this inflates against the parent with attach set to false, so
                // layout parameters come from the parent without adding the view to it.
                view = inflater.Inflate(Resource.Layout.NotificationListItem, parent, false);
            }

            // For an entry without a uuid, no text is set on the returned view.
            if (alert.uuid != null)
            {
                long time = System.Convert.ToInt64(receivedNotifications[position].startTime);
                var localTime = CalendarUtils.ConvertUnixTimeStamp(time, false).ToLocalTime();
                string formattedDate = string.Format("{0:dd/MM/yy H:mm}", localTime);
                
                TextView notification = (TextView)view.FindViewById(Resource.Id.notification_text);

                if (notification != null)
                {
                    notification.Text = formattedDate + " - " + receivedNotifications[position].title + " - "
                        + receivedNotifications[position].body;

                }
            }
            return view;
        }
    }
}
