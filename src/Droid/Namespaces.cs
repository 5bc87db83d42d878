// Namespaces that files import but take no type from (AccountSettingsActivity,
// ContactDetailsActivity, ConversationActivity); declaring them lets those usings resolve.

namespace TelteVio.Portable
{
}

namespace TelteVio.Droid.Dialogs
{
}

namespace TelteVio.Droid.Classes.Helpers
{
}
