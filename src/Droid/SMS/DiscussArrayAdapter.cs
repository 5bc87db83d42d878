/*
 * Binds each OneComment held by the base ArrayAdapter to a row. The row is inflated from the
 * layout id given to the constructor. The comment's text goes into discussItemText, and the row's
 * content is aligned by the comment's Kind. Recycled rows are reused as they come.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

namespace TelteVio.Droid.SMS
{
    /// <summary>
    /// The rows of a conversation: date headers centred, incoming messages on the left and the
    /// user's own messages on the right.
    /// </summary>
    public class DiscussArrayAdapter : ArrayAdapter<OneComment>
    {
        readonly int _rowLayout;

        public DiscussArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId)
        {
            // The same id goes to the base class as its resource and is kept here as the layout
            // GetView inflates.
            _rowLayout = textViewResourceId;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView ?? LayoutInflater.From(Context).Inflate(_rowLayout, parent, false);

            OneComment comment = GetItem(position);

            TextView commentText = row.FindViewById<TextView>(Resource.Id.discussItemText);
            if (commentText != null)
            {
                commentText.Text = comment.Comment;
            }

            // The row's root places the text.
            LinearLayout wrapper = row as LinearLayout;
            // A row whose root is not a LinearLayout keeps whatever alignment its layout file
            // gives it.
            if (wrapper != null)
            {
                // Any Kind besides 0 and 1, negative values included, falls to default and aligns
                // right. Every branch sets gravity, so a recycled row never keeps the alignment of
                // the comment it showed before.
                switch (comment.Kind)
                {
                    case 0:
                        wrapper.SetGravity(GravityFlags.CenterHorizontal);
                        break;
                    case 1:
                        wrapper.SetGravity(GravityFlags.Left);
                        break;
                    default:
                        wrapper.SetGravity(GravityFlags.Right);
                        break;
                }
            }

            return row;
        }
    }
}
