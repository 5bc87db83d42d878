using System;
using System.Linq;

namespace TelteVio.Droid.Listeners
{
    /**
     * <p>Interface definition for a callback to be invoked when tabs are changed
     * from one to another.
     *
     * <p>This listener will be notified when the user selects a new tab,
     * which will bring the selected Fragment visible and last visible
     * Fragment hidden.</p>
     *
     * @deprecated Use {@link IOnTabClickListener} instead.
     */
    [Obsolete("Deprecated")]
    public interface IOnTabSelectedListener
    {
        /**
         * Called when a tab enters the selected state.
         *
         * @param position The position of the selected tab
         */
        void OnItemSelected(int position);
    }
}
