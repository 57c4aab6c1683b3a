// Stand-in for Android.Widget's adapter views and adapters: ListView and Spinner filled through GetView, BaseAdapter, ArrayAdapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Host;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }
    public interface IListAdapter : IAdapter { bool IsEnabled(int position); }
    public interface ISpinnerAdapter : IAdapter { View GetDropDownView(int position, View convertView, ViewGroup parent); }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();
        protected BaseAdapter() { }
        /// <summary>
        /// The handle and ownership arguments are ignored here, while Xamarin's constructor wraps
        /// the given Java object.
        /// </summary>
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool IsEnabled(int position) => true;
        public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
        public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o.OnChanged(); }
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) { var v = this[position]; return v as Java.Lang.Object ?? (v == null ? null : new Java.Lang.Object { Boxed = v }); }
    }

    public partial class ArrayAdapter : BaseAdapter
    {
        internal readonly List<object> Items;
        readonly int resource, fieldId;
        public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IEnumerable objects)
        {
            Context = context; this.resource = resource; fieldId = textViewResourceId;
            Items = objects == null ? new List<object>() : objects.Cast<object>().ToList();
        }
        public Context Context { get; }
        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) { var v = Items[position]; return v as Java.Lang.Object ?? (v == null ? null : new Java.Lang.Object { Boxed = v }); }
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => Create(position, convertView, parent, resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Create(position, convertView, parent, resource);
        View Create(int position, View convertView, ViewGroup parent, int res)
        {
            var view = convertView ?? new LayoutInflater(Context).Inflate(res, parent, false);
            var text = fieldId == 0 ? view as TextView : view.FindViewById<TextView>(fieldId);
            if (text == null) throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            var item = Items[position];
            // A null item gives the row null text here, unlike Android's ArrayAdapter, which calls
            // toString on the item and so throws on null.
            text.Text = item is Java.Lang.ICharSequence cs ? cs.ToString() : item?.ToString();
            return view;
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId, 0, null) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, 0, objects) { }
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects) { }
        public new T GetItem(int position) => (T)Items[position];
    }

    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        internal IAdapter RawAdapter;
        readonly DataSetObserver observer;
        bool layoutPending;
        protected AdapterView(Context context) : base(context) { observer = new DataSetObserver(this); }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { observer = new DataSetObserver(this); }
        internal void SetRawAdapter(IAdapter a)
        {
            RawAdapter?.UnregisterDataSetObserver(observer);
            RawAdapter = a;
            a?.RegisterDataSetObserver(observer);
            DataChanged();
        }
        internal void DataChanged()
        {
            if (layoutPending) return;
            layoutPending = true;
            Host.Host.Loop.Post(() => { layoutPending = false; Layout(); }, 0, null);
        }
        internal abstract void Layout();
        public int Count => RawAdapter?.Count ?? 0;
        public virtual int SelectedItemPosition => InvalidPosition;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }
        internal void HostItemClick(int n)
        {
            Layout();
            var row = GetChildAt(n) ?? RawAdapter.GetView(n, null, this);
            if (row.HasOnClickListeners) row.PerformClick(); // a row with its own click listener takes the tap, as on Android
            else PerformItemClick(row, n, RawAdapter.GetItemId(n));
        }
        internal void FireSelected(View v, int position)
        {
            // When the selection becomes invalid (position below zero), no event is raised here,
            // unlike Android, which then reports onNothingSelected.
            if (position >= 0) ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, v, position, RawAdapter.GetItemId(position)));
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual T Adapter { get => RawAdapter as T; set => SetRawAdapter(value); }
    }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p == null ? new LayoutParams(-1, -2) : new LayoutParams(p);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        public new partial class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }
        internal override (int l, int t, int r, int b) ChildBox(View child)
        {
            int y = PaddingTop, w = Width - PaddingLeft - PaddingRight;
            foreach (var c in Children) { int h = c.Measure1(false, int.MaxValue / 4); if (c == child) return (PaddingLeft, y, PaddingLeft + w, y + h); y += h; }
            return (0, 0, 0, 0);
        }
        internal override int WrapHeight => PaddingTop + PaddingBottom + Children.Sum(c => c.Measure1(false, int.MaxValue / 4));
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        IAdapter rowsOf;
        // every row is made (no scrolling here); old rows are handed back as convertView, unless the adapter changed (setAdapter clears the recycler)
        internal override void Layout()
        {
            var old = RawAdapter == rowsOf ? Children.ToList() : new List<View>();
            rowsOf = RawAdapter;
            RemoveAllViews();
            for (int i = 0; i < Count; i++)
            {
                var v = RawAdapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (v.Parent is ViewGroup p) p.RemoveView(v);
                AddView(v);
            }
        }
    }

    public abstract partial class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class Spinner : AbsSpinner
    {
        int selected = InvalidPosition, notified = InvalidPosition;
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override ISpinnerAdapter Adapter { get => base.Adapter; set { selected = value == null || value.Count == 0 ? InvalidPosition : 0; notified = InvalidPosition; base.Adapter = value; } }
        public override int SelectedItemPosition => selected;
        public View SelectedView => GetChildAt(0);
        public void SetSelection(int position, bool animate) => SetSelection(position);
        public void SetSelection(int position)
        {
            if (position < 0 || (RawAdapter != null && position >= RawAdapter.Count)) return;
            selected = position;
            DataChanged();
        }
        internal override void Layout()
        {
            var old = GetChildAt(0);
            RemoveAllViews();
            if (Count == 0) selected = InvalidPosition;
            else if (selected < 0) selected = 0;
            else if (selected >= Count) selected = Count - 1;
            View v = null;
            if (selected >= 0) { v = RawAdapter.GetView(selected, old, this); if (v.Parent is ViewGroup p) p.RemoveView(v); AddView(v); }
            if (selected != notified) { notified = selected; FireSelected(v, selected); }
        }
        internal override int WrapHeight => Math.Max(base.WrapHeight, (int)(48 * Resources.DisplayMetrics.Density));
    }
}

namespace Android.Database
{
    public partial class DataSetObserver : Java.Lang.Object
    {
        readonly Android.Widget.AdapterView view;
        public DataSetObserver() { }
        internal DataSetObserver(Android.Widget.AdapterView v) { view = v; }
        public virtual void OnChanged() => view?.DataChanged();
    }
}

namespace Android.Database.Sqlite { internal static class NamespaceAnchor { } }
