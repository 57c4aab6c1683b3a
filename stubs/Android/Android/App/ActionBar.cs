// Stand-in for Android.App.ActionBar: visibility and navigation tabs with Android's selection rules and fragment transactions.
using System;
using System.Collections.Generic;
using Android.Views;

namespace Android.App
{
    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    public partial class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Tab> tabs = new List<Tab>();
        internal ActionBar(Activity a) { activity = a; }
        public bool IsShowing { get; private set; } = true;
        public ActionBarNavigationMode NavigationMode { get; set; }
        public Tab SelectedTab { get; private set; }
        public int TabCount => tabs.Count;
        public View CustomView { get; set; }
        /// <summary>
        /// Hide and Show only flip IsShowing in this stub, unlike Android, which also hides or
        /// shows the bar on screen.
        /// </summary>
        public void Hide() => IsShowing = false;
        public void Show() => IsShowing = true;
        /// <summary>
        /// The flag is ignored in this stub, unlike Android, where it shows or hides the home area
        /// of the bar.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public Tab NewTab() => new Tab(this);
        public Tab GetTabAt(int index) => tabs[index];
        public void AddTab(Tab tab) => AddTab(tab, tabs.Count);
        public void AddTab(Tab tab, int position) => AddTab(tab, position, tabs.Count == 0);
        public void AddTab(Tab tab, int position, bool setSelected)
        {
            tabs.Insert(position, tab);
            if (setSelected) SelectTab(tab);
        }
        public void RemoveTabAt(int position)
        {
            int selected = SelectedTab?.Position ?? -1;
            tabs.RemoveAt(position);
            if (selected == position) SelectTab(tabs.Count == 0 ? null : tabs[Math.Max(0, position - 1)]);
        }
        public void SelectTab(Tab tab)
        {
            var ft = activity.FragmentManager.BeginTransaction();
            if (SelectedTab == tab) tab?.Raise(2, ft);
            else
            {
                var old = SelectedTab;
                old?.Raise(1, ft);
                SelectedTab = tab;
                tab?.Raise(0, ft);
            }
            if (!ft.IsEmpty) ft.Commit();
        }

        public partial class Tab : Java.Lang.Object
        {
            readonly ActionBar bar;
            internal Tab(ActionBar b) { bar = b; }
            public string Text { get; set; }
            public Java.Lang.Object Tag { get; set; }
            public View CustomView { get; set; }
            public int Position => bar.tabs.IndexOf(this);
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetTag(Java.Lang.Object obj) { Tag = obj; return this; }
            public Tab SetCustomView(View view) { CustomView = view; return this; }
            public event EventHandler<TabEventArgs> TabSelected;
            public event EventHandler<TabEventArgs> TabUnselected;
            public event EventHandler<TabEventArgs> TabReselected;
            internal void Raise(int which, FragmentTransaction ft) => (which == 0 ? TabSelected : which == 1 ? TabUnselected : TabReselected)?.Invoke(this, new TabEventArgs(ft));
        }

        public partial class TabEventArgs : EventArgs
        {
            public TabEventArgs(FragmentTransaction ft) { FragmentTransaction = ft; }
            public FragmentTransaction FragmentTransaction { get; }
        }
    }
}
