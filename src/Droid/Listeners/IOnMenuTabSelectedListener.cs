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
     * @deprecated Use {@link IOnMenuTabClickListener} instead.
     */
    [Obsolete("Deprecated")]
    public interface IOnMenuTabSelectedListener
    {
        /**
         * Called when a tab enters the selected state.
         *
         * @param menuItemId The unique id of the selected tab
         */
        void OnMenuItemSelected(int menuItemId);
    }
}
