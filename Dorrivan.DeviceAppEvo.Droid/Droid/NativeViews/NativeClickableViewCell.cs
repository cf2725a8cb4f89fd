/*
 * An Android RelativeLayout that hosts one content view and remembers the ClickableViewCell it
 * belongs to. Setting either ContentView or ViewCell calls UnsubscribeEvents, applies the change,
 * then calls SubscribeEvents, so event wiring is redone around the new view or cell.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Dorrivan.DeviceAppEvo.Views.CustomControls;

namespace Dorrivan.DeviceAppEvo.Droid.NativeViews
{
    internal partial class NativeClickableViewCell : RelativeLayout
    {
        private View _contentView;
        private ClickableViewCell _viewCell;

        public NativeClickableViewCell(Context context) : base(context)
        { }

        /// <summary>
        /// Gets or sets some content view, which will replace current content view (if exists)
        /// </summary>
        public View ContentView
        {
            get => _contentView;
            set
            {
                UnsubscribeEvents();

                ReplaceContentView(value);

                SubscribeEvents();
            }
        }

        /// <summary>
        /// Gets or sets the cell that this layout relates to.
        /// </summary>
        public ClickableViewCell ViewCell
        {
            get => _viewCell;
            set
            {
                UnsubscribeEvents();

                SetViewCell(value);

                SubscribeEvents();
            }
        }

        private void AddContentView(View contentView)
        {
            CacheContentView(contentView);
            AddContentViewToLayout(contentView);
        }
        private void AddContentViewToLayout(View contentView)
        {
            // The content is wrap-content wide and match-parent tall, so it takes the full height
            // of the layout but only the width it needs.
            this.AddView(contentView, new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }
        private void CacheContentView(View value)
        {
            _contentView = value;
        }

        private void SetViewCell(ClickableViewCell cell)
        {
            _viewCell = cell;
        }

        private void ReplaceContentView(View contentView)
        {
            // RemoveAllViews removes every child, not just the previous content view, so
            // afterwards the layout holds only the new view.
            RemoveAllViews();
            AddContentView(contentView);
        }
    }
}
