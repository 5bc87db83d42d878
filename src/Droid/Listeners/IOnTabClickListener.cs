using Android.Views;

namespace TelteVio.Droid.Listeners
{
    /**
     * A {@link View.OnClickListener} which should be added to the root of
     * the Tab layout and know how to handle
     * the tab being selected or re-selected.
     */
    public interface IOnTabClickListener
    {
        /**
         * Called when the Tab is selected.
         *
         * @param position zero based index of the tab in the BottomBar
         */
        void OnTabSelected(int position);

        /**
         * Called when the Tab is re-selected.
         *
         * @param position zero based index of the tab in the BottomBar
         */
        void OnTabReSelected(int position);
    }

}
