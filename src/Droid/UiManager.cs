using Android.App;
using Android.Content;
using Android.Support.V7.App;
using TelteVio.Droid.Activities;
using TelteVio.Droid.Classes.CurrentActivity;
using TelteVio.Droid.Controls;
using System;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace TelteVio.Droid
{
    public sealed class UiManager
    {
        private static volatile UiManager instance;
        private static object syncRoot = new Object();

        private double _backPressTime;
        private CustomProgressDialog _progressBar;

        /// <summary>
        /// Инстанс для получения доступа из всего приложения.
        /// </summary>
        public static UiManager Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets the unlocked read see only a
                // fully built instance, and the lock makes sure only one instance is created.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new UiManager();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        private UiManager()
        {
        }

        /// <summary>
        /// Событие, сигнализирующее о необходимости показать вкладку с сообщениями.
        /// </summary>
        public event EventHandler<string> ShowMessagesTab;

        /// <summary>
        /// Событие, сигнализирующее о необходимости показать вкладку с вызовами.
        /// </summary>
        public event EventHandler<string> ShowCallsTab;

        /// <summary>
        /// Событие, сигнализирующее о необходимости включить / выключить кнопку режима редактирования на вкладке
        /// истории звонков.
        /// </summary>
        public event EventHandler<bool> ShowCallsHistoryToolbarButton;

        /// <summary>
        /// Событие, сигнализирующее о необходимости включить / выключить кнопку режима редактирования на вкладке
        /// переписки.
        /// </summary>
        public event EventHandler<bool> ShowConversationsToolbarButton;

        /// <summary>
        /// Событие, сигнализирующее о необходимости открыть активити с режимом редактирования на вкладке
        /// истории звонков.
        /// </summary>
        public event EventHandler OpenCallsHistoryEditActivity;

        /// <summary>
        /// Событие, сигнализирующее о необходимости открыть активити с режимом редактирования на вкладке
        /// переписки.
        /// </summary>
        public event EventHandler OpenConversationsEditActivity;

        /// <summary>
        /// Открывает указанное активити.
        /// </summary>
        /// <param name="intent"></param>
        public void ShowActivity(Intent intent)
        {
            // A null intent or no current activity makes this a no-op, and nothing reports that
            // the screen was not opened.
            if (intent != null)
            {
                Activity currentActivity = CrossCurrentActivity.Current.Activity;

                if (currentActivity != null)
                    currentActivity.StartActivity(intent);
            }
        }

        /// <summary>
        /// Показывает указанное активити с результатом
        /// </summary>
        /// <param name="intent">Интент активити.</param>
        /// <param name="requestCode">Идентификатор запроса.</param>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent != null)
            {
                Activity currentActivity = CrossCurrentActivity.Current.Activity;

                if (currentActivity != null)
                    currentActivity.StartActivityForResult(intent, requestCode);
            }
        }

        /// <summary>
        /// Открывает активити с режимом редактирования на вкладке истории звонков.
        /// </summary>
        public void ShowCallsHistoryEditActivity()
        {
            // Invoked with null event args; with no subscribers, nothing happens. Handlers run
            // synchronously on the caller's thread.
            OpenCallsHistoryEditActivity?.Invoke(this, null);
        }

        /// <summary>
        /// Открывает активити с режимом редактирования на вкладке переписки.
        /// </summary>
        public void ShowConversationsEditActivity()
        {
            OpenConversationsEditActivity?.Invoke(this, null);
        }

        /// <summary>
        /// Включает/ выключает видимость кнопки режима редактирования на вкладке истории звонков.
        /// </summary>
        /// <param name="show"></param>
        public void ShowToolbarButtonForCallsHistory(bool show)
        {
            ShowCallsHistoryToolbarButton?.Invoke(this, show);
        }

        /// <summary>
        /// Включает/ выключает видимость кнопки режима редактирования на вкладке переписок.
        /// </summary>
        /// <param name="show"></param>
        public void ShowToolbarButtonForConversations(bool show)
        {
            ShowConversationsToolbarButton?.Invoke(this, show);
        }

        /// <summary>
        /// Показывает вкладку с сообщениями на главной активити
        /// </summary>
        public void ShowMessagesTabOnMainActivity(string number)
        {
            // The number reaches subscribers as given and may be null.
            ShowMessagesTab?.Invoke(this, number);
        }

        /// <summary>
        /// Показывает вкладку с вызовами на главной активити
        /// </summary>
        public void ShowCallsTabOnMainActivity(string number)
        {
            ShowCallsTab?.Invoke(this, number);
        }

        /// <summary>
        /// Выоплняет выход из приложеия. 
        /// </summary>
        public void MakeLogOut()
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                TimeSpan t = new TimeSpan(DateTime.Now.Ticks);
                double currentTime = t.TotalMilliseconds;

                // Logout needs two calls within 2000 ms, for example two back presses. The first
                // call only stores its time: _backPressTime starts at 0 and this clock counts
                // milliseconds from year 1, so the very first call always lands in this branch.
                // With a first call at t and a second at t + 1500, the confirmation opens; at t +
                // 2500 the window just restarts. The stored time is not reset after the dialog
                // opens, so a third call within 2000 ms of the first opens it again.
                if (currentTime - _backPressTime > 2000)
                {
                    _backPressTime = currentTime;
                    return;
                }
                else
                {
                    string title = currentActivity.GetString(Resource.String.logout_confirmation_title);
                    string message = currentActivity.GetString(Resource.String.logout_confirmation_message);
                    ShowLogOutAlert(title, message);
                }
            }
        }

        /// <summary>
        /// Показывает диалог с кнопкой добрать
        /// </summary>
        /// <param name="title">Заголовок.</param>
        /// <param name="message">Текст.</param>
        public void ShowAlert(string title, string message)
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(currentActivity, Resource.Style.DialogTheme);
                if (alert != null)
                {
                    alert.SetTitle(title);
                    alert.SetMessage(message);
                    // The button has no action of its own; tapping it just closes the dialog.
                    alert.SetPositiveButton(currentActivity.GetString(Resource.String.ok), (senderAlert, args) =>
                    {
                        return;
                    });

                    // The builder is made on the calling thread, but the dialog is shown through
                    // RunOnUiThread, so this may be called from a background thread.
                    currentActivity.RunOnUiThread(() =>
                    {
                        alert.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Показывает диалог выхода из аккаунта.
        /// </summary>
        /// <param name="title">Заголовок.</param>
        /// <param name="message">Текст.</param>
        public void ShowLogOutAlert(string title, string message)
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(currentActivity, Resource.Style.DialogTheme);
                if (alert != null)
                {
                    alert.SetTitle(title);
                    alert.SetMessage(message);
                    alert.SetPositiveButton(currentActivity.GetString(Resource.String.logout), (senderAlert, args) =>
                    {
                        AppCore.Instance.Logout();
                    });

                    alert.SetNegativeButton(currentActivity.GetString(Resource.String.cancel), (senderAlert, args) =>
                    {
                        return;
                    });

                    // The dialog is shown on the UI thread, so callers may be on any thread.
                    currentActivity.RunOnUiThread(() =>
                    {
                        alert.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Показывает активити авторизации.
        /// </summary>
        public void ShowLoginActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(LoginActivity));
            ShowActivity(intent);

            // The login screen is started before the current activity finishes. With no current
            // activity, neither happens.
            Activity currentActivity = CrossCurrentActivity.Current.Activity;
            if (currentActivity != null)
                currentActivity.Finish();
        }

        /// <summary>
        /// Показывает диалог выхода из приложения.
        /// </summary>
        /// <param name="title">Заголовок.</param>
        /// <param name="message">Текст.</param>
        public void ShowExitAlert(string title, string message)
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(currentActivity, Resource.Style.DialogTheme);
                if (alert != null)
                {
                    alert.SetTitle(title);
                    alert.SetMessage(message);
                    alert.SetPositiveButton(currentActivity.GetString(Resource.String.exit_button_title), (senderAlert, args) =>
                    {
                        // FinishAffinity closes the activities of this task, and then the process
                        // exits with status 0.
                        currentActivity.FinishAffinity();
                        AppCore.Instance.CloseApp();
                    });

                    alert.SetNegativeButton(currentActivity.GetString(Resource.String.cancel), (senderAlert, args) =>
                    {
                        return;
                    });

                    // The dialog is shown on the UI thread, so callers may be on any thread.
                    currentActivity.RunOnUiThread(() =>
                    {
                        alert.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Показывает прогресс бар.
        /// </summary>
        /// <param name="isShow">True - если нужно показать, False - если скрыть.</param>
        public void ShowProgressBar(bool isShow)
        {
            Activity currentActivity = CrossCurrentActivity.Current.Activity;

            if (currentActivity != null)
            {
                // One dialog is kept between calls. Hiding dismisses and drops it, so the next show
                // builds a fresh one for whatever activity is current then. Hiding when none exists
                // still builds one first, then dismisses and drops it.
                if (_progressBar == null)
                {
                    _progressBar = new CustomProgressDialog(currentActivity, Resource.Style.ProgerssDialogTheme);
                    _progressBar.SetMessage(currentActivity.GetString(Resource.String.progress_message));
                    _progressBar.SetProgressStyle(Android.App.ProgressDialogStyle.Spinner);
                    _progressBar.Progress = 0;
                    _progressBar.Max = 100;
                    _progressBar.OnBackPressed();
                }

                if (isShow)
                    _progressBar.Show();
                else
                {
                    _progressBar.Dismiss();
                    _progressBar = null;
                }
            }
        }
    }
}
