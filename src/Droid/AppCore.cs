using Android.OS;
using Android.Telephony;
using Newtonsoft.Json;
using TelteVio.Common;
using TelteVio.Droid.Activities;
using TelteVio.Droid.Classes.CurrentActivity;
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Support.V7.App;
using TwilioClient.Android;
using Uri = Android.Net.Uri;
using NetworkStatus = TelteVio.Common.NetworkStatus;
using Environment = System.Environment;
using Application = Android.App.Application;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace TelteVio.Droid
{
    public sealed class AppCore : BaseAppCore
    {
        private static volatile AppCore instance;
        private static object syncRoot = new Object();
        private TwilioClientManager _twilioManager;

        /// <summary>
        /// Raised with null args both when a call ends and when it fails to connect.
        /// </summary>
        public event EventHandler TwilioConnectionDisconnected;

        /// <summary>
        /// Инстанс для получения доступа к ядру библиотеки.
        /// </summary>
        public static AppCore Instance
        {
            get
            {
                // Same double-checked locking as UiManager.Instance, with the volatile field and a
                // single lock.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new AppCore();
                    }
                }
                return instance;
            }
        }

        private AppCore() { }

        /// <summary>
        /// Отображает входящий звоно.
        /// </summary>
        /// <param name="number">Номер, с которого поступил входящий звонок.</param>
        private void ShowIncomingCallActivity(string number)
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(IncomingCallActivity));
            // The caller's number is passed under the extra key "Number".
            intent.PutExtra("Number", number);
            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// Обработчик обработки успешной авторизации пользователя.
        /// </summary>
        protected override async void OnLoginSuccess()
        {
            base.OnLoginSuccess();

            // Handlers are added on every successful login and removed in Logout. Each login must
            // therefore be paired with a logout, or every event would reach these handlers twice.
            // A null manager means Initialise has not run, and the device then gets no handlers.
            if (_twilioManager != null)
            {
                _twilioManager.OnIncomingConnectionReceived += IncomingConnectionReceivedHandler;
                _twilioManager.OnConnectionConnected += ConnectionConnected;
                _twilioManager.OnConnectionDisconnected += ConnectionDisconnected;
                _twilioManager.OnConnectionFailedToConnect += ConnectionFailedToConnect;
                _twilioManager.OnDeviceStoppedListeningWithError += OnDeviceStoppedListeningWithError;

                _twilioManager.Initialize();
            }
        }

        /// <summary>
        /// Выполняет выход из аккаутна.
        /// </summary>
        public override void Logout()
        {
            // The device is uninitialised before its handlers are removed; after that, the base
            // logout runs and the login screen opens.
            if (_twilioManager != null)
            {
                _twilioManager.Uninitialize();

                _twilioManager.OnDeviceStoppedListeningWithError -= OnDeviceStoppedListeningWithError;

                _twilioManager.OnIncomingConnectionReceived -= IncomingConnectionReceivedHandler;
                _twilioManager.OnConnectionConnected -= ConnectionConnected;
                _twilioManager.OnConnectionDisconnected -= ConnectionDisconnected;
                _twilioManager.OnConnectionFailedToConnect -= ConnectionFailedToConnect;
            }

            base.Logout();

            UiManager.Instance.ShowLoginActivity();
        }

        /// <summary>
        /// Выхоидт из приложения.
        /// </summary>
        public void CloseApp()
        {
            Java.Lang.JavaSystem.Exit(0);
        }

        /// <summary>
        /// Выполняет инициализацию библиотеки.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();

            // The status is read once before subscribing, so _remoteHostStatus is set before the
            // first change event. The monitor starts only after the handler is attached.
            UpdateNetworkStatus(null, null);
            TelteVio.Droid.NetworkStatusMonitor.NetworkStatusChanged += UpdateNetworkStatus;
            TelteVio.Droid.NetworkStatusMonitor.Instance.Start();
          
            // This is created last. The members below use _twilioManager without a null check, so
            // they require Initialise to have run.
            _twilioManager = new TwilioClientManager();
        }

        /// <summary>
        /// Обработчик изменения статуса сети.
        /// </summary>
        private void UpdateNetworkStatus(object sender, EventArgs e)
        {
            _remoteHostStatus = TelteVio.Droid.NetworkStatusMonitor.GetNetworkStatus();
            OnNetworkStatusChanged();
        }

        /// <summary>
        /// Обработчик успешного выполнения получения авторизационного токена для Twilio.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="tokenInfo">Twilio токен.</param>
        protected override void TwilioTokenRequestSuccessHandler(object sender, TwilioTokenEventArgs tokenInfo)
        {
            LoginManager manager = LoginManager.Instance;

            // The first token sets up the device; later ones, such as one issued after an expiry,
            // only replace its capability token. The base handler runs afterwards, so the device
            // already holds the token by then.
            if (!_twilioManager.IsDeviceInitialised())
            {
                _twilioManager.InitDeviceWithCapabilityToken(manager.Username, tokenInfo.TwilioToken);
            }
            else
            {
                _twilioManager.UpdateCapabilityToken(manager.Username, tokenInfo.TwilioToken);
            }

            base.TwilioTokenRequestSuccessHandler(sender, tokenInfo);
        }

        /// <summary>
        /// Соединяет текущий (выбранный) аккаунт с указанным номером.
        /// </summary>
        /// <param name="number">Номер для соединения.</param>
        /// <returns>True если соедиенение прошло успешно, False если произошла ошибка.</returns>
        public override bool CallToNumber(string number)
        {
            bool ret = false;

            // Returns false without calling when network actions are not allowed, when there is no
            // purchased or active number, or when the active line has expired.
            if (CheckIsNetworkActionsAllowed())
            {
                string currentNumber = GetActiveNumber();
                // Fewer than one number and an empty active number both mean there is no line to
                // call from.
                if (GetNumbersCount() < 1 || string.IsNullOrEmpty(currentNumber))
                {
                    ShowNoPurchasedNumbersErrorMessage();
                    ret = false;
                }
                else if (CheckIsNumberExpired(currentNumber))
                {
                    ShowExpiredLineErrorMessage();
                    ret = false;
                }
                else
                {
                    // The call is recorded before connecting, so it stays recorded even when
                    // Connect returns false.
                    CallInitialized(currentNumber, number);
                    ret = _twilioManager.Connect(number);
                }
            }

            return ret;
        }

        /// <summary>
        /// Звонит с указанной линии на указанный номер.
        /// </summary>
        /// <param name="fromNumber">Линия, с которой идёт звонок.</param>
        /// <param name="toNumber">Номер для соединения.</param>
        public override void PerformCall(string fromNumber, string toNumber)
        {
            // CallToNumber calls from the active number, so the line is made active first; an
            // empty line keeps the active one.
            if (!string.IsNullOrEmpty(fromNumber))
                SetActiveNumber(fromNumber);

            CallToNumber(toNumber);
        }

        /// <summary>
        /// Отклоняет соединение.
        /// </summary>
        public override void TwilioDisconnect()
        {
            _twilioManager.Disconnect();
        }

        /// <summary>
        /// Принимает входящее соединение.
        /// </summary>
        public override void TwilioAcceptConnection()
        {
            _twilioManager.Accept();
        }

        /// <summary>
        /// Отклоняет входящее соединение.
        /// </summary>
        public override void TwilioRejectConnection()
        {
            _twilioManager.Reject();
        }

        /// <summary>
        /// Игнорирует входящее соединение.
        /// </summary>
        public override void TwilioIgnoreConnection()
        {
            _twilioManager.Ignore();
        }

        /// <summary>
        /// Отключает/ включает микрофон.
        /// </summary>
        /// <param name="muted">True - выключить микрофон, False - включить микрофон.</param>
        public override void TwilioSetMicrophoneMuted(bool muted)
        {
            _twilioManager.SetMuted(muted);
        }

        /// <summary>
        /// Посылает цифровые данные в активное соединение.
        /// </summary>
        /// <param name="digits">Цифровые данные.</param>
        public override void TwilioSendDigits(string digits)
        {
            _twilioManager.SendDigits(digits);
        }

        /// <summary>
        /// Возвращает номер получателя.
        /// </summary>
        /// <returns>Номер получателя</returns>
        public override string TwilioGetConnectionToNumber()
        {
            return _twilioManager.GetConnectionToNumber();
        }

        /// <summary>
        /// Возвращает номер отпрявителя вызова.
        /// </summary>
        /// <returns>Номер отпрявителя вызова.</returns>
        public override string TwilioGetConnectionFromNumber()
        {
            return _twilioManager.GetConnectionFromNumber();
        }

        /// <summary>
        /// Возвращает номер получателя вызова до трансфера, если он был выполнен.
        /// </summary>
        /// <returns>Номер получателя вызова до трансфера, если он был выполнен.</returns>
        public override string TwilioGetConnectionOriginalToNumber()
        {
            return _twilioManager.GetConnectionOriginalToNumber();
        }

        /// <summary>
        /// Возвращает коррретный ID номера получателя. Для входящих соединений - ID первоначального получателя,
        /// для исходящих - ID получателя.
        /// </summary>
        /// <returns>Корректный ID номера получателя.</returns>
        public override string TwilioGetCorrectConnectionToNumber()
        {
            string toNumber = "";
            // For an incoming call, the number before any transfer is used, so the user's own line
            // is reported rather than a transfer target.
            if (_twilioManager.IsIncomingConnection())
                toNumber = TwilioGetConnectionOriginalToNumber();
            else
                toNumber = TwilioGetConnectionToNumber();

            return toNumber;
        }

        /// <summary>
        /// Возвращает ID текущего клиента Twilio.
        /// </summary>
        /// <returns>ID текущего клиента Twilio.</returns>
        public override string TwilioGetCurrentClientId()
        {
            return _twilioManager.GetCurrentClientId();
        }

        /// <summary>
        /// Включает/ отключает устройство вывода звука.
        /// </summary>
        /// <param name="enabled">True - включить устройство вывода, False - выключить устройство вывода.</param>
        public override void SetSpeakerEnabled(bool enabled)
        {
            Android.Media.AudioManager audioManager = (Android.Media.AudioManager)Android.App.Application.Context.GetSystemService(Context.AudioService);
            // Mode is set to InCommunication on every call so that speaker routing applies to the
            // voice call; nothing here sets it back.
            audioManager.Mode = Android.Media.Mode.InCommunication;
            audioManager.SpeakerphoneOn = enabled;
        }

        /// <summary>
        /// Обрабатывает входящие впереходы.
        /// </summary>
        /// <param name="intent">Информация об интенте.</param>
        public void HandleIntent(Intent intent)
        {
            _twilioManager.HandleTwilioIntent(intent);
        }

        /// <summary>
        /// Обработчик события получения входящего соединения.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="callInfo">Информация об обратном вызове.</param>
        private async void IncomingConnectionReceivedHandler(object sender, IncomingCallReceivedEventArgs callInfo)
        {
            // Permission is judged by the number originally called, not by where the call ended
            // up.
            string toNumber = callInfo.OriginalTo;

            // A number with no stored info is let through. Only info with AllowIncomingCalls set
            // to false rejects the call, and the rejection happens before any record is made or
            // screen is shown.
            if (!CheckIncomingCallAllowed(toNumber))
            {
                TwilioRejectConnection();
                return;
            }

            // The called line becomes the active one, as PerformCall does for its line, so the
            // call screens name it.
            SetActiveNumber(toNumber);

            // The call is recorded first, then listeners are told, then the incoming call screen
            // opens for the caller.
            CallInitialized(TwilioGetConnectionFromNumber(), toNumber);
            OnIncomingCallReceived(callInfo.From);
            ShowIncomingCallActivity(callInfo.From);
        }

        /// <summary>
        /// Проверяет, разрешен ли входящий вызов на указанный номер.
        /// </summary>
        /// <param name="toNumber">Номер получателя.</param>
        /// <returns>True - разрешен, False - запрещен.</returns>
        private bool CheckIncomingCallAllowed(string toNumber)
        {
            NumbersListEventArgs numsbersInfo = GetNumberInfo(toNumber);
            bool ret = true;
            if (numsbersInfo != null)
                ret = numsbersInfo.AllowIncomingCalls;

            return ret;
        }

        /// <summary>
        /// Обработчик разрыва соединения.
        /// </summary>
        private void ConnectionDisconnected(object sender, EventArgs e)
        {
            Console.WriteLine("AppCore: ConnectionDisconnected");

            CallEnded(TwilioGetConnectionFromNumber(), TwilioGetCorrectConnectionToNumber());

            TwilioConnectionDisconnected?.Invoke(this, null);
        }

        /// <summary>
        /// Обработчик установки соединения.
        /// </summary>
        private void ConnectionConnected(object sender, EventArgs e)
        {
            Console.WriteLine("AppCore: ConnectionConnected");

            CallStarted(TwilioGetConnectionFromNumber(), TwilioGetCorrectConnectionToNumber());
        }

        /// <summary>
        /// Обработчик не удачного соединения.
        /// </summary>
        private void ConnectionFailedToConnect(object sender, EventArgs e)
        {
            Console.WriteLine("AppCore: ConnectionFailedToConnect");

            // Failure to connect ends the call the same way a disconnect does, so subscribers see
            // one event for both outcomes.
            CallEnded(TwilioGetConnectionFromNumber(), TwilioGetCorrectConnectionToNumber());

            TwilioConnectionDisconnected?.Invoke(this, null);
        }

        private void OnDeviceStoppedListeningWithError(object sender, StopListeningWithErrorEventArgs args)
        {
            if (args != null)
            {
                TwilioDeviceError errorCode = (TwilioDeviceError)args.ErrorCode;

                // Only an expired token is handled here: a new one is requested for the logged-in
                // user, and its success handler then sets up or updates the device. All other
                // errors are ignored.
                if (errorCode == TwilioDeviceError.AuthorizationErrorJWTTokenExpired)
                {
                    RequestTwilioToken(LoginManager.Instance.Username);
                }
            }
        }

        /// <summary>
        /// Обработчик входящего сообщения.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="messageSid">Идентификатор входящего сообщения.</param>
        protected override void IncomingMessageNotification(object sender, string messageSid)
        {
            OnIncomingMessageReceived(messageSid);
        }

        /// <summary>
        /// Обработчик уведомления о результате отправки смс.
        /// </summary>
        /// <param name="smsArgs">Информация об отправленой смс.</param>
        protected override void SmsSentNotification(SmsSentEventArgs smsArgs)
        {
            NotifyOnSmsSent(smsArgs);
        }

        /// <summary>
        /// Обработчик сообщения о сохранении смс в базе данных.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="messageId">Идентификатор смс.</param>
        protected override void MessageStoredHandler(object sender, int messageId)
        {
            OnMessageStored(messageId);
        }

        /// <summary>
        /// Обработчик уведомления об истечении линии.
        /// </summary>
        /// <param name="number">Истекший номер.</param>
        protected override void ShowReleasedNumberNotification(string number)
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(currentActivity, Resource.Style.DialogTheme);
                if (alert != null)
                {
                    string title = Android.App.Application.Context.GetString(Resource.String.release_number_message_title);
                    string message = Android.App.Application.Context.GetString(Resource.String.release_number_message);
                    // The number is inserted at {0} in the resource text.
                    string fullMessage = string.Format(message, number);

                    alert.SetTitle(title);
                    alert.SetMessage(fullMessage);
                    alert.SetPositiveButton(currentActivity.GetString(Resource.String.ok), (senderAlert, args) =>
                    {
                        NotifyNumberReleased(number); // Уведомление сервера о подтверждении освобождения номера.
                    });

                    alert.SetNegativeButton(currentActivity.GetString(Resource.String.choose_another_number), (senderAlert, args) =>
                    {
                        // This path finishes the current activity and opens the number chooser
                        // instead; the release is not confirmed to the server here.
                        currentActivity.Finish();
                        Intent intent = new Intent(Android.App.Application.Context, typeof(ChooseNumberActivity));
                        UiManager.Instance.ShowActivity(intent);
                    });

                    currentActivity.RunOnUiThread(() =>
                    {
                        alert.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Показывает уведомление об проблемах с сетевлм соединением.
        /// </summary>
        public override void ShowNetworkConnectionIssueNotification()
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(currentActivity, Resource.Style.DialogTheme);
                if (alert != null)
                {
                    string title = Android.App.Application.Context.GetString(Resource.String.error_message_title);
                    string message = Android.App.Application.Context.GetString(Resource.String.network_connection_error_message);

                    alert.SetTitle(title);
                    alert.SetMessage(message);
                    // The base handler runs only when OK is tapped; closing the dialog any other
                    // way skips it.
                    alert.SetPositiveButton(currentActivity.GetString(Resource.String.ok), (senderAlert, args) =>
                    {
                        base.ShowNetworkConnectionIssueNotification();
                    });

                    currentActivity.RunOnUiThread(() =>
                    {
                        alert.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Выводит уведомление об ограничении выполнения запросов по мобильной сети.
        /// </summary>
        public override void ShowMobileNetworkNotAllowedNotification()
        {
            string title = Android.App.Application.Context.GetString(Resource.String.error_message_title);
            string message = Android.App.Application.Context.GetString(Resource.String.mobile_network_not_allowed);

            UiManager.Instance.ShowAlert(title, message);
        }

        /// <summary>
        /// Выводит сообщение об ошибке: недостаточно средств.
        /// </summary>
        public override void ShowInsufficientFundsErrorMessage()
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(currentActivity, Resource.Style.DialogTheme);
                if (alert != null)
                {
                    string title = Android.App.Application.Context.GetString(Resource.String.error_message_title);
                    string message = Android.App.Application.Context.GetString(Resource.String.error_message_insufficient_funds);

                    alert.SetTitle(title);
                    alert.SetMessage(message);
                    alert.SetPositiveButton(currentActivity.GetString(Resource.String.ok), (senderAlert, args) =>
                    {
                        return;
                    });

                    // Here the negative button carries the action and opens the credit purchase
                    // screen, while OK only closes the dialog.
                    alert.SetNegativeButton(currentActivity.GetString(Resource.String.account_credit_button_text), (senderAlert, args) =>
                    {
                        Intent intent = new Intent(Android.App.Application.Context, typeof(PurchaseCreditActivity));
                        UiManager.Instance.ShowActivity(intent);
                    });

                    currentActivity.RunOnUiThread(() =>
                    {
                        alert.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Выводит сообщение об общей ошибке.
        /// </summary>
        public override void ShowGeneralErrorMessage()
        {
            string title = Android.App.Application.Context.GetString(Resource.String.error_message_title);
            string message = Android.App.Application.Context.GetString(Resource.String.error_message_general);

            UiManager.Instance.ShowAlert(title, message);
        }

        /// <summary>
        /// Выводит сообщение о необходимости сменить номер.
        /// </summary>
        public override void ShowExpiredLineErrorMessage()
        {
            string title = Android.App.Application.Context.GetString(Resource.String.error_message_title);
            string message = Android.App.Application.Context.GetString(Resource.String.error_message_change_number);

            UiManager.Instance.ShowAlert(title, message);
        }

        /// <summary>
        /// Выводит сообщение о несовместимости функционала выбранного для отправки СМС номера.
        /// </summary>
        public override void ShowSMSCapabilityNotSupportedErrorMessage()
        {
            string title = Android.App.Application.Context.GetString(Resource.String.error_message_title);
            string message = Android.App.Application.Context.GetString(Resource.String.error_message_change_number_sms);

            UiManager.Instance.ShowAlert(title, message);
        }

        /// <summary>
        /// Выводит сообщение о том, что у пользовтеля нет приобретенных номеров.
        /// </summary>
        public override void ShowNoPurchasedNumbersErrorMessage()
        {
            string title = Android.App.Application.Context.GetString(Resource.String.error_message_title);
            string message = Android.App.Application.Context.GetString(Resource.String.error_no_purchased_numbers);

            UiManager.Instance.ShowAlert(title, message);
        }
    }
}
