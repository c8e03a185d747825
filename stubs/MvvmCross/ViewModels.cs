// Stand-in for MvvmCross 6 (not served here): property change notification, view models, bundles and the application.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin;

namespace MvvmCross.Base
{
    /// <summary>The main-thread dispatcher of the stand-in: there is one thread of the app, so the action runs at once.</summary>
    public abstract class MvxMainThreadDispatchingObject
    {
        /// <summary>
        /// Runs the action at once on the calling thread, and when maskExceptions is true any
        /// exception it throws is dropped without a trace. MvvmCross instead hands the action to
        /// the platform's main-thread dispatcher.
        /// </summary>
        public void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            try
            {
                action();
            }
            catch when (maskExceptions)
            {
            }
        }
    }

    public interface IMvxResourceLoader
    {
        string GetTextResource(string resourcePath);
    }
}

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property) =>
            RaisePropertyChanged(((MemberExpression)(property.Body is UnaryExpression u ? u.Operand : property.Body)).Member.Name);

        /// <summary>
        /// Raises the event on whichever thread makes the call. MvvmCross, by default, first passes
        /// the event to the main thread.
        /// </summary>
        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        public virtual Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);
    }

    /// <summary>Saved state of a view model: text values by name.</summary>
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Prepare();
        Task Initialize();
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;

        protected virtual void SaveStateToBundle(IMvxBundle bundle) { }
        protected virtual void ReloadFromBundle(IMvxBundle state) { }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModel<TParameter>, IMvxViewModel<TParameter, TResult>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted)
                CloseCompletionSource.TrySetCanceled();
            base.ViewDestroy(viewFinishing);
        }
    }

    /// <summary>What the navigation service hands to the presenter: the view model, made and prepared.</summary>
    public class MvxViewModelRequest
    {
        /// <summary>
        /// Is built from a view model that already exists, as MvvmCross's
        /// MvxViewModelInstanceRequest is. MvvmCross's own MvxViewModelRequest holds the view model
        /// type and its parameter values, but no instance.
        /// </summary>
        public MvxViewModelRequest(IMvxViewModel viewModel)
        {
            ViewModelInstance = viewModel;
            ViewModelType = viewModel.GetType();
        }

        public Type ViewModelType { get; }
        public IMvxViewModel ViewModelInstance { get; }
    }

    public class MvxPresentationHint
    {
    }

    public interface IMvxApplication
    {
        void LoadPlugins(IMvxPluginManager pluginManager);
        void Initialize();
        IMvxAppStart Start { get; }
    }

    public class MvxApplication : IMvxApplication
    {
        public IMvxAppStart Start { get; private set; }

        public virtual void LoadPlugins(IMvxPluginManager pluginManager) { }

        public virtual void Initialize() { }

        /// <summary>The classes of the application's own assembly that can be made.</summary>
        protected IEnumerable<Type> CreatableTypes() => GetType().Assembly.CreatableTypes();

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Start = appStart;
            Mvx.IoCProvider.RegisterSingleton(appStart);
        }
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }
        protected IMvxNavigationService NavigationService { get; }

        public async Task StartAsync(object hint = null)
        {
            await NavigateToFirstViewModel(hint);
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }
}
