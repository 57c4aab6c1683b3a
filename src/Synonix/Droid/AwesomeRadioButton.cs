/*
 * RadioButton whose label is markdown text that IconResolver turns into a BootstrapText and that
 * is then shown as formatted text. The constructors that receive layout attributes read the
 * bootstrapText attribute through Init. The handle and context-only constructors skip Init, so
 * those instances show text only after SetBootstrapText or SetMarkdownText is called.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Synonix.Droid
{
    /// <summary>
    /// The Register name lets layout XML and Java code refer to this view as
    /// com.synonix.mobile.AwesomeRadioButton.
    /// </summary>
    [global::Android.Runtime.Register("com.synonix.mobile.AwesomeRadioButton")]
    public class AwesomeRadioButton : global::Android.Widget.RadioButton, global::Synonix.Droid.IBootstrapTextView {
        public AwesomeRadioButton (System.IntPtr javaReference,global::Android.Runtime.JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public AwesomeRadioButton (Context context) : 
                base (context)
        {
        }

        public AwesomeRadioButton (Context context, IAttributeSet attrs) : 
                base (context, attrs)
        {
            Init(attrs);
        }

        public AwesomeRadioButton (Context context, IAttributeSet attrs, int defStyleAttr) : 
                base (context, attrs, defStyleAttr)
        {
            Init(attrs);
        }

        private BootstrapText _bootstrapText;

        private void Init(IAttributeSet attrs)
        {
            var attributes = Context.ObtainStyledAttributes(attrs, Synonix.Droid.Resource.Styleable.AwesomeRadioButton);
            string markdownText;
            try
            {
                // The bootstrapText attribute is null when the layout omits it.
                markdownText = attributes.GetString(Synonix.Droid.Resource.Styleable.AwesomeRadioButton_bootstrapText);
            }
            finally
            {
                // Recycle runs in finally, so the attribute array is returned even if reading the
                // string throws.
                attributes.Recycle();
            }

            if (markdownText != null)
            {
                SetMarkdownText(markdownText);
            }

            UpdateBootstrapState();
        }

        public void SetBootstrapText(BootstrapText bootstrapText)
        {
            // The new text is stored first so that UpdateBootstrapState applies it straight away.
            _bootstrapText = bootstrapText;
            UpdateBootstrapState();
        }

        public BootstrapText GetBootstrapText()
        {
            return _bootstrapText;
        }

        public void SetMarkdownText(string text)
        {
            SetBootstrapText(IconResolver.ResolveMarkdown(Context, text + " ", IsInEditMode));
        }

        protected void UpdateBootstrapState()
        {
            // A null BootstrapText leaves the button's current text unchanged.
            if (_bootstrapText != null)
            {
                TextFormatted = _bootstrapText;
            }
        }
    }
}
