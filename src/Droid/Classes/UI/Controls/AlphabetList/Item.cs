/*
 * Lets section headers and country rows share one list, as in ChooseCountryActivity.
 */
namespace TelteVio.Droid.Classes.UI.Controls.AlphabetList
{
    public interface Item
    {
        bool IsSectionItem();
    }
}
