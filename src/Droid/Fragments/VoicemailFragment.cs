namespace TelteVio.Droid.Fragments
{
	/// <summary>
	/// The voicemail tab. It shows the default voicemail page.
	/// </summary>
	public class VoicemailFragment : DefaultVoicemailFragment
	{
	}
}
