// Stand-in for Android.Widget's text and button widgets: TextView, EditText, AutoCompleteTextView, Button, the compound buttons and RadioGroup.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public partial class TextView : View
    {
        Java.Lang.ICharSequence text = new Java.Lang.String("");
        int textColor = unchecked((int)0xff757575);
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { ReadAttrs(attrs as XmlAttributeSet); }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        void ReadAttrs(XmlAttributeSet a)
        {
            var t = a?.GetText("text"); if (t != null) Text = t;
            Hint = a?.GetText("hint");
        }

        public virtual string Text { get => text?.ToString() ?? ""; set => TextFormatted = new Java.Lang.String(value ?? ""); }
        public virtual Java.Lang.ICharSequence TextFormatted { get => text; set { text = value ?? new Java.Lang.String(""); } }
        public string Hint { get; set; }
        public float TextSize { get; set; } = 14 * DisplayMetrics.Phone.ScaledDensity;
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public TextAlignment TextAlignment { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public Typeface Typeface { get; set; }
        public int CurrentTextColor => textColor;
        bool SingleLine; int MaxLines = int.MaxValue;
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetTextColor(Color color) => textColor = color.ToArgb();
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        public void SetSingleLine() => SingleLine = true;
        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
        public void SetMaxLines(int maxlines) => MaxLines = maxlines;
        /// <summary>
        /// The style is dropped here, unlike Android, which applies bold or italic, faking them
        /// when the typeface lacks that style.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public event EventHandler<EditorActionEventArgs> EditorAction;
        /// <summary>
        /// Only the listeners are raised here; Android also runs the default action, such as moving
        /// focus for Next or hiding the keyboard for Done, when none of them handles it.
        /// </summary>
        public void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode, null));

        /// <summary>
        /// Width is guessed from character counts instead of measured glyphs as in Android: the
        /// longer of text and hint, 10 characters at size 20, gives 10 × 20 × 0.55 = 110 px plus
        /// padding.
        /// </summary>
        internal override int WrapWidth => PaddingLeft + PaddingRight + (int)(Math.Max(Text.Length, (Hint ?? "").Length) * TextSize * 0.55f);
        /// <summary>
        /// Height counts newline-separated lines, capped by MaxLines or one when single-line, at
        /// 1.2 × text size each, so two lines at size 20 give 48 px plus padding.
        /// </summary>
        internal override int WrapHeight => PaddingTop + PaddingBottom + (int)(Math.Min(MaxLines, SingleLine ? 1 : Text.Count(ch => ch == '\n') + 1) * TextSize * 1.2f);

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Focusable = true; }
        internal override int WrapHeight => Math.Max(base.WrapHeight, (int)(48 * Resources.DisplayMetrics.Density));
    }

    public partial class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public IListAdapter Adapter { get; set; }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        internal override int WrapHeight => Math.Max(base.WrapHeight, (int)(48 * Resources.DisplayMetrics.Density));
    }

    public abstract partial class CompoundButton : Button
    {
        bool isChecked;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this, value);
            }
        }
        public virtual void Toggle() => Checked = !Checked;
        /// <summary>
        /// Returns true even when no click listener is set, unlike Android, which returns what the
        /// base click returned.
        /// </summary>
        public override bool PerformClick() { Toggle(); base.PerformClick(); return true; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public partial class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public partial class RadioGroup : LinearLayout
    {
        bool changing;
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { var c = (attrs as XmlAttributeSet)?.Get("checkedButton"); if (c != null) CheckedRadioButtonId = ResTable.RefId(c); }
        public int CheckedRadioButtonId { get; private set; } = -1;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void Check(int id)
        {
            if (id != -1 && id == CheckedRadioButtonId) return;
            if (id == -1) { ClearCheck(); return; }
            if (FindViewById(id) is CompoundButton b) b.Checked = true; else SetCheckedId(id);
        }
        public void ClearCheck()
        {
            changing = true;
            foreach (var b in Children.OfType<CompoundButton>()) b.Checked = false;
            changing = false;
            SetCheckedId(-1);
        }
        void SetCheckedId(int id) { CheckedRadioButtonId = id; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, id)); }
        internal void ChildChecked(CompoundButton b, bool isChecked)
        {
            if (changing || !isChecked) return;
            changing = true;
            foreach (var o in Children.OfType<CompoundButton>()) if (o != b) o.Checked = false;
            changing = false;
            SetCheckedId(b.Id);
        }
        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            // A checked child added here becomes the group's choice without raising CheckedChange,
            // unlike Android, which calls its listener.
            if (child is CompoundButton b && b.Checked) { changing = true; foreach (var o in Children.OfType<CompoundButton>()) if (o != b) o.Checked = false; changing = false; CheckedRadioButtonId = b.Id; }
        }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LinearLayout.LayoutParams l ? new LayoutParams(l) : new LayoutParams(p?.Width ?? -2, p?.Height ?? -2);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new partial class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(LinearLayout.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(RadioGroup group, int checkedId) { Group = group; CheckedId = checkedId; }
            public RadioGroup Group { get; }
            public int CheckedId { get; }
        }
    }
}
