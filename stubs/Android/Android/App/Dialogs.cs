// Stand-in for Android.App's dialogs: Dialog, AlertDialog (+Builder), ProgressDialog and DatePickerDialog, kept as open windows the device shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal static readonly List<Dialog> Open = new List<Dialog>();
        Window window; bool created;
        internal bool HostCancelable = true;
        public Dialog(Context context) { Context = context; OwnerActivity = context as Activity; }
        public Context Context { get; }
        public Activity OwnerActivity { get; set; }
        public Window Window => window ??= new Window(Context);
        public bool IsShowing => Open.Contains(this);
        public event EventHandler DismissEvent;
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public void SetContentView(int layoutResID) { Window.Content.RemoveAllViews(); new LayoutInflater(Context).Inflate(layoutResID, Window.Content, true); }
        public void SetContentView(View view) { Window.Content.RemoveAllViews(); Window.Content.AddView(view); }
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
        /// <summary>
        /// The base Dialog ignores the title in this stub, unlike Android, where it sets the title
        /// shown in the dialog's window; only AlertDialog keeps it, in HostTitle.
        /// </summary>
        public virtual void SetTitle(string title) { }
        public void SetCancelable(bool flag) => HostCancelable = flag;
        /// <summary>
        /// Does nothing in this stub; on Android the flag decides whether a touch outside the
        /// dialog cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        internal void Create() { if (created) return; created = true; OnCreate(null); }
        public virtual void Show()
        {
            if (IsShowing) return;
            if (OwnerActivity != null && (OwnerActivity.Destroyed || OwnerActivity.finishing && !OwnerActivity.Resumed))
                throw new WindowManagerBadTokenException("Unable to add window -- token is not valid; is your activity running?");
            Create();
            OnStart();
            Open.Add(this);
        }
        public virtual void Dismiss()
        {
            if (!Open.Remove(this)) return;
            View.DropFocusIn(Window.DecorView);
            OnStop();
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        public void Hide() => Open.Remove(this);
        /// <summary>
        /// Cancel only dismisses in this stub, while Android's Cancel also calls the dialog's
        /// cancel listener before dismissing.
        /// </summary>
        public virtual void Cancel() => Dismiss();
    }

    public partial class AlertDialog : Dialog
    {
        // what the device shows of an alert: title, message, list items and button texts
        public string HostTitle { get; private set; }
        public string HostMessage { get; private set; }
        public IList<string> HostItems { get; private set; }
        internal EventHandler<DialogClickEventArgs> ItemsHandler;
        internal View CustomTitle, View;
        readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        public const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;

        protected AlertDialog(Context context) : base(context) { }
        public override void SetTitle(string title) => HostTitle = title;
        public void SetMessage(string message) => HostMessage = message;
        public void SetCustomTitle(View customTitleView) => CustomTitle = customTitleView;
        public void SetView(View view) => View = view;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => buttons[ButtonPositive] = (text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => buttons[ButtonNegative] = (text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => buttons[ButtonNeutral] = (text, handler);
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = (text, handler);
        public string HostButton(string which) => buttons.TryGetValue(Which(which), out var b) ? b.text : null;
        static int Which(string which) => which == "positive" ? ButtonPositive : which == "negative" ? ButtonNegative : which == "neutral" ? ButtonNeutral : 0;

        // the window holds only the custom title and view; title, message, items and buttons are read through Host*
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Window.Content.ChildCount > 0) return;
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (CustomTitle != null) root.AddView(CustomTitle);
            if (View != null) root.AddView(View);
            Window.Content.AddView(root);
        }

        void Press(int which)
        {
            buttons[which].handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        internal bool HostPress(string which)
        {
            var w = Which(which);
            if (!buttons.ContainsKey(w)) return false;
            Press(w);
            return true;
        }

        internal bool HostPickItem(int n)
        {
            if (HostItems == null || n < 0 || n >= HostItems.Count) return false;
            ItemsHandler?.Invoke(this, new DialogClickEventArgs(n));
            Dismiss();
            return true;
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            public Builder(Context context) { this.context = context; }
            Builder Do(Action<AlertDialog> a) { steps.Add(a); return this; }
            string S(int id) => context.GetString(id);
            public Builder SetTitle(string title) => Do(d => d.SetTitle(title));
            public Builder SetTitle(int titleId) => SetTitle(S(titleId));
            public Builder SetMessage(string message) => Do(d => d.SetMessage(message));
            public Builder SetMessage(int messageId) => SetMessage(S(messageId));
            /// <summary>
            /// The icon attribute is ignored in this stub, while Android shows that icon beside the
            /// alert's title.
            /// </summary>
            public Builder SetIconAttribute(int attrId) => this;
            public Builder SetCustomTitle(View customTitleView) => Do(d => d.SetCustomTitle(customTitleView));
            public Builder SetCancelable(bool cancelable) => Do(d => d.SetCancelable(cancelable));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Do(d => d.SetButton(ButtonPositive, text, handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(S(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Do(d => d.SetButton(ButtonNegative, text, handler));
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(S(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Do(d => d.SetButton(ButtonNeutral, text, handler));
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(S(textId), handler);
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => Do(d => { d.HostItems = items; d.ItemsHandler = handler; });
            public AlertDialog Create() { var d = new AlertDialog(context); foreach (var s in steps) s(d); return d; }
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }

    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) => Show(context, title, message, indeterminate, false);
        /// <summary>
        /// The indeterminate flag is ignored in this stub, while Android's ProgressDialog uses it
        /// to choose between a spinning progress display and one that shows a progress value.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title); d.SetMessage(message); d.SetCancelable(cancelable);
            d.Show();
            return d;
        }
    }

    public partial class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> callback;
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            callback = callBack;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetView(DatePicker);
            SetButton(ButtonPositive, context.GetString(Android.Resource.String.Ok), (s, e) =>
                callback?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
            SetButton(ButtonNegative, context.GetString(Android.Resource.String.Cancel), null);
        }
        public DatePicker DatePicker { get; }

        public partial class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }
}
