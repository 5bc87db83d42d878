/*
 * Holds one AvailableCountriesEventArgs for a row of the alphabet list through a plain setter and
 * getter, and always reports itself as not a section header.
 */
using TelteVio.Common;

namespace TelteVio.Droid.Classes.UI.Controls.AlphabetList
{
    /// <summary>
    /// A country row of the alphabet list.
    /// </summary>
    public class Items : Item
    {
        AvailableCountriesEventArgs _country;

        public void SetCountry(AvailableCountriesEventArgs country)
        {
            _country = country;
        }

        public AvailableCountriesEventArgs GetCountry()
        {
            return _country;
        }

        public bool IsSectionItem()
        {
            return false;
        }
    }
}
