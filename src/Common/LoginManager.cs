/*
 * Keeps one login session per process: the auth token, username, password, token issue and expiry
 * times, and a static logged-in flag. Initialise must run first so that ServiceManager's login
 * results reach the private handlers. Login and AutoLogin only send a request. The handlers update
 * the session state and then raise this class's own events. SettingsManager stores credentials
 * only while autologin is enabled. Logout clears the session in memory and in storage.
 */
using System;

namespace TelteVio.Common {
	public sealed class LoginManager {

		// ----------- Singleton creation ------------

		// Thread safe singleton pattern
		private static readonly LoginManager instance = new LoginManager();

		static LoginManager() { }

		private LoginManager() { }

		public static LoginManager Instance {
			get { return instance; }
		}

		// ----------- Members ------------

		private string _authToken = "";
		private string _username = "";
		private string _password = "";
		private DateTime _issued;
		private DateTime _expires;

		// ----------- Methods ------------

		public void Initialise() {
			// Each call adds another subscription, so calling Initialise twice makes every login
			// result run the handlers twice.
			ServiceManager service = ServiceManager.Instance;
			service.OnLoginSuccess += LoginSuccessHandler;
			service.OnLoginFailed += LoginFailedHandler;
		}

		/// <summary>
		/// Callers cannot await this async void method, so they learn the outcome only through
		/// OnLoginSuccess or OnLoginFailed. The password is kept because the success handler never
		/// receives it.
		/// </summary>
		public async void Login(string username, string password) {
			_username = username;
			_password = password;

			ServiceManager service = ServiceManager.Instance;
			await service.PerformLoginRequest(_username, _password);
		}

		public async void AutoLogin() {
			// RestoreCredentials runs only when autologin is enabled, because of short-circuit
			// evaluation. Otherwise OnLoginFailed is raised at once and no request is sent.
			if(IsAutologinEnabled() && RestoreCredentials()) {
				ServiceManager service = ServiceManager.Instance;
				await service.PerformLoginRequest(_username, _password);
			}
			else {
				OnLoginFailed?.Invoke(this, ServiceManager.GetGeneralRequestFailedEventInfo("Unable to login using your credentials."));
			}
		}

		public void Logout() {
			_authToken = "";
			_username = "";
			_password = "";
			_issued = DateTime.MinValue;
			_expires = DateTime.MinValue;

			// With autologin disabled and stored credentials deleted, the next AutoLogin fails
			// straight away.
			SettingsManager.SetAutologinEnabled(false);
			DeleteCredentials();

			IsLoggedIn = false;
			OnLogout?.Invoke(this, null);
		}

		// ----------- Service Events ------------

		private void LoginSuccessHandler(object sender, LoginSuccessEventArgs args) {
			_authToken = args.Token;
			_username = args.Username;
			_issued = args.TokenIssued;
			_expires = args.TokenExpires;
			// SaveCredentials stores the _password that Login or RestoreCredentials set, together
			// with the username returned by the server.
			if(IsAutologinEnabled()) {
				SaveCredentials();
			}

			IsLoggedIn = true;
			OnLoginSuccess?.Invoke(this, null);
		}

		private void LoginFailedHandler(object sender, RequestFailedEventArgs args) {
			IsLoggedIn = false;
			OnLoginFailed?.Invoke(this, args);
		}

		// ----------- Local Store Access ------------

		public void SaveCredentials() {
			SettingsManager.SaveCredentials(_username, _password);
		}

		public bool RestoreCredentials() {
			bool success = false;

			string username = SettingsManager.GetUserName();
			string password = SettingsManager.GetPassword();

			// Both values must be non-blank. Otherwise the fields keep their current values and
			// the method returns false.
			if(!String.IsNullOrWhiteSpace(username) && !String.IsNullOrWhiteSpace(password)) {
				_username = username;
				_password = password;
				success = true;
			}

			return success;
		}

		public void DeleteCredentials() {
			SettingsManager.DeleteCredentials();
		}

		/// <summary>
		/// Stored credentials are cleared and then written again from the in-memory fields.
		/// Enabling autologin therefore stores whatever username and password are held at that
		/// moment.
		/// </summary>
		public void SetAutologinEnabled(bool enabled) {
			SettingsManager.SetAutologinEnabled(enabled);
			DeleteCredentials();
			if(enabled) {
				SaveCredentials();
			}
		}

		public bool IsAutologinEnabled() {
			return SettingsManager.IsAutologinEnabled();
		}

		// ----------- Public Props ------------

		public string AuthToken {
			get { return _authToken; }
		}

		public string Username {
			get { return _username; }
		}

		public DateTime TokenIssued {
			get { return _issued; }
		}

		public DateTime TokenExpires {
			get { return _expires; }
		}

		/// <summary>
		/// The flag is static, unlike the rest of the session state, so it can be read without
		/// Instance. Only the handlers and Logout change it.
		/// </summary>
		public static bool IsLoggedIn { get; private set; } = false;

		// ----------- Events ------------

		// Is raised once a login request has succeeded
		public event EventHandler OnLoginSuccess;

		// Is raised whenever any type of login attempt (autologin or password-based) has failed
		public event EventHandler<RequestFailedEventArgs> OnLoginFailed;

		// Is raised once the user has logged out
		public event EventHandler OnLogout;
	}
}
