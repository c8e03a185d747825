/*
 * Base for MvvmCross view models. Services are resolved from the IoC container on each use, texts
 * go through the Translate string extension, and dialogs go through Acr.UserDialogs with
 * translated OK and Cancel labels. The generic subclass adds the typed request and result of
 * MvvmCross navigation, and cancels a pending result when its view finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Plugins;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Ixrono.MvvmcrossEx.Core.ViewModels
{
    /// <summary>
    /// Base of the app's view models: navigation, texts in the current language and dialogs.
    /// </summary>
    public abstract class ViewModelBase : MvxViewModel
    {
        /// <summary>
        /// Texts by key, as Translate gives them.
        /// </summary>
        private class TranslatingLanguageBinder : IMvxLanguageBinder
        {
            public string GetText(string entryKey) => entryKey.Translate();

            public string GetText(string entryKey, params object[] args) => entryKey.Translate(args);
        }

        /// <summary>
        /// Resolved from the container on every access rather than stored, so a registration made
        /// later is still picked up.
        /// </summary>
        public IMvxNavigationService NavigationService => Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        /// <summary>
        /// Created once per view model; views bind to it to show translated texts by key.
        /// </summary>
        public IMvxLanguageBinder TextSource { get; } = new TranslatingLanguageBinder();

        public IAppInfoPlugin AppInfo => Mvx.IoCProvider.Resolve<IAppInfoPlugin>();

        private static IUserDialogs Dialogs => Mvx.IoCProvider.Resolve<IUserDialogs>();

        public void SetProperty<T>(Expression<Func<T>> property, ref T storage, T value)
        {
            // Equal values, as judged by the type's default comparer, leave the field alone and
            // raise no PropertyChanged. For reference types without their own Equals, that means
            // the same instance.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return;
            }

            storage = value;
            // The expression only supplies the property name for the notification; the field has
            // already been assigned on the line above.
            RaisePropertyChanged(property);
        }

        public void ShowInfoConfirm(string message, string title = null, Action callback = null)
        {
            // Only the OK label is translated; the message and title are shown exactly as given,
            // and the callback runs when OK is pressed.
            Dialogs.Alert(new AlertConfig { Message = message, Title = title, OkText = "OK".Translate(), OnAction = callback });
        }

        public void ShowConfirmDialog(string message, string title, Action<bool> callback, string okText = null, string cancelText = null)
        {
            // The callback receives true for OK and false for Cancel; labels that are not passed
            // fall back to the translated defaults.
            Dialogs.Confirm(new ConfirmConfig
            {
                Message = message,
                Title = title,
                OkText = okText ?? "OK".Translate(),
                CancelText = cancelText ?? "Cancel".Translate(),
                OnAction = callback
            });
        }

        public Task<bool> ShowConfirmDialogAsync(string message, string cancelText = null, string okText = null)
        {
            // The parameters list cancelText before okText, but they are passed on in the opposite
            // order, so positional callers must follow this method's order. No title is ever
            // shown.
            return Dialogs.ConfirmAsync(message, null, okText ?? "OK".Translate(), cancelText ?? "Cancel".Translate());
        }

        public IProgressDialog ShowLoadingDialog(string text = null, params object[] args)
        {
            // A null text falls back to the "Loading" key, and the arguments fill its placeholders
            // after translation; the caller must dispose the returned dialog to close it.
            return Dialogs.Loading((text ?? "Loading").Translate(args));
        }
    }

    /// <summary>
    /// A view model that is prepared with a request and may be closed with a response.
    /// </summary>
    public abstract class ViewModelBase<TRequest, TResponse> : ViewModelBase, IMvxViewModel<TRequest, TResponse>
    {
        /// <summary>
        /// The navigation service sets this to receive the value the view model closes with.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// Every subclass must accept the navigation request here.
        /// </summary>
        public abstract void Prepare(TRequest parameter);

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // When the view finishes without a result, cancelling the task stops a caller that
            // awaits the navigation from waiting forever; the IsCompleted check leaves an
            // already-delivered result untouched.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
            {
                CloseCompletionSource.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }
}
