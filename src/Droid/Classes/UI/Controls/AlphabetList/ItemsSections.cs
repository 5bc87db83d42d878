/*
 * Holds one letter and answers true to IsSectionItem, so ChooseCountryAdapter gives it the section
 * view type and shows the letter.
 */
namespace TelteVio.Droid.Classes.UI.Controls.AlphabetList
{
    /// <summary>
    /// A letter header of the alphabet list.
    /// </summary>
    public class ItemsSections : Item
    {
        /// <summary>
        /// Stays '\0' until SetSectionLetter is called.
        /// </summary>
        char _sectionLetter;

        public void SetSectionLetter(char letter)
        {
            _sectionLetter = letter;
        }

        public char GetSectionLetter()
        {
            return _sectionLetter;
        }

        public bool IsSectionItem()
        {
            return true;
        }
    }
}
