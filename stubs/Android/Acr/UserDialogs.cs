// Stand-in for Acr.UserDialogs 7 (not served here): dialogs are kept open on the device until the device answers them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }

        /// <summary>Nothing is drawn, so the colour changes nothing.</summary>
        public ToastConfig SetMessageTextColor(Color color) => this;
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    /// <summary>An open dialog as the device shows it; Answer closes it with ok or cancel.</summary>
    public class OpenDialog
    {
        internal Action<bool> OnAnswer;

        public string Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public string OkText { get; internal set; }
        public string CancelText { get; internal set; }

        public void Answer(bool ok)
        {
            UserDialogs.Open.Remove(this);
            OnAnswer?.Invoke(ok);
        }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(AlertConfig config);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IDisposable Toast(ToastConfig cfg);
    }

    public class UserDialogsImpl : IUserDialogs
    {
        private sealed class Closer : IDisposable
        {
            private readonly OpenDialog _dialog;

            public Closer(OpenDialog dialog)
            {
                _dialog = dialog;
            }

            public void Dispose() => UserDialogs.Open.Remove(_dialog);
        }

        private sealed class ProgressDialog : IProgressDialog
        {
            private readonly OpenDialog _dialog = new OpenDialog { Kind = "loading" };

            public string Title
            {
                get => _dialog.Title;
                set => _dialog.Title = value;
            }

            public bool IsShowing => UserDialogs.Open.Contains(_dialog);

            public void Show()
            {
                if (!IsShowing)
                    UserDialogs.Open.Add(_dialog);
            }

            public void Hide() => UserDialogs.Open.Remove(_dialog);

            public void Dispose() => Hide();
        }

        private static IDisposable Show(OpenDialog dialog)
        {
            UserDialogs.Open.Add(dialog);
            return new Closer(dialog);
        }

        public IDisposable Alert(AlertConfig config) => Show(new OpenDialog
        {
            Kind = "alert", Title = config.Title, Message = config.Message, OkText = config.OkText,
            OnAnswer = ok => config.OnAction?.Invoke()
        });

        public IDisposable Confirm(ConfirmConfig config) => Show(new OpenDialog
        {
            Kind = "confirm", Title = config.Title, Message = config.Message, OkText = config.OkText, CancelText = config.CancelText,
            OnAnswer = ok => config.OnAction?.Invoke(ok)
        });

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<bool>();
            // In this stub cancelToken is ignored; in Acr.UserDialogs, cancelling the token closes
            // the dialog and cancels the task.
            Confirm(new ConfirmConfig
            {
                Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel",
                OnAction = ok => result.TrySetResult(ok)
            });
            return result.Task;
        }

        /// <summary>
        /// Here onCancel, cancelText and maskType are ignored; Acr.UserDialogs uses them for a
        /// cancel button and a screen mask.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog { Title = title };
            if (show)
                dialog.Show();
            return dialog;
        }

        /// <summary>
        /// The message is only added to Toasts, and disposing the result changes nothing;
        /// Acr.UserDialogs shows the toast on screen and disposing hides it.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg)
        {
            UserDialogs.Toasts.Add(cfg.Message);
            return new Closer(null);
        }
    }

    public static class UserDialogs
    {
        /// <summary>The dialogs shown now, oldest first; the device answers the newest.</summary>
        public static SynchronizedList Open { get; } = new SynchronizedList();

        /// <summary>The toasts shown since the device last read them.</summary>
        public static List<string> Toasts { get; } = new List<string>();

        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

        /// <summary>The dialogs show on the device, whichever activity is on top.</summary>
        public static void Init(Android.App.Activity activity)
        {
        }
    }

    public class SynchronizedList
    {
        private readonly List<OpenDialog> _items = new List<OpenDialog>();

        public void Add(OpenDialog dialog)
        {
            lock (_items)
                _items.Add(dialog);
        }

        public bool Remove(OpenDialog dialog)
        {
            lock (_items)
                return _items.Remove(dialog);
        }

        public bool Contains(OpenDialog dialog)
        {
            lock (_items)
                return _items.Contains(dialog);
        }

        public void Clear()
        {
            lock (_items)
                _items.Clear();
        }

        public List<OpenDialog> ToList()
        {
            lock (_items)
                return new List<OpenDialog>(_items);
        }
    }
}
