using System;
using Android.App;
using Android.OS;

namespace Synonix.Droid
{
    /// <summary>
    /// Hosts a screen opened from MainActivity's menu (the fragment whose type name is in the
    /// "fragment" extra), as FeedbackActivity hosts FeedbackFragment. The screens' exit buttons
    /// start MainActivity again, which leaves this activity, so MainActivity's live cycle is not
    /// paused by an older MainActivity stopping after the new one.
    /// </summary>
    [Activity(Label = "", NoHistory = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FragmentHostActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            FragmentManager.BeginTransaction().Replace(Android.Resource.Id.Content, (Fragment)Activator.CreateInstance(Type.GetType(Intent.Extras.GetString("fragment")))).Commit();
        }

        // MainActivity keeps no history, so back starts it again, as the screens' exit buttons do.
        public override void OnBackPressed()
        {
            StartActivity(typeof(MainActivity));
        }
    }
}
