// Stand-in for MvvmCross 6 (not served here): the navigation service and the presenter contract it hands views to.
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>Shows a prepared view model's view, closes it, or acts on a presentation hint.</summary>
    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}

namespace MvvmCross.Navigation
{
    using MvvmCross.Views;

    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>;
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>
    /// Makes the view model through the container, prepares it, starts its Initialize, hands it to the presenter and waits for Initialize to end,
    /// as MvvmCross does. The presenter is the one registered as IMvxViewPresenter. A view model with a result is awaited until it is closed with one.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        public async Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            await Show(Create<TViewModel>());
            return true;
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Create<TViewModel>();
            viewModel.Prepare(param);
            await Show(viewModel);
            return true;
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = Create<TViewModel>();
            viewModel.Prepare(param);
            return await ShowForResult<TResult>(viewModel);
        }

        public Task<bool> Close(IMvxViewModel viewModel) => Presenter.Close(viewModel);

        /// <summary>The result is handed over before the view goes, as on Android, where the activity is destroyed only after the close returns.</summary>
        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return Presenter.Close(viewModel);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Presenter.ChangePresentation(hint);

        private static TViewModel Create<TViewModel>() where TViewModel : IMvxViewModel
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            CallInitMethods(viewModel);
            viewModel.Prepare();
            return viewModel;
        }

        /// <summary>Calls the view model's public Init methods, as MvvmCross 6 still does before Prepare; their parameters come from no bundle.</summary>
        public static void CallInitMethods(IMvxViewModel viewModel)
        {
            foreach (var init in viewModel.GetType().GetMethods().Where(m => m.Name == "Init"))
            {
                init.Invoke(viewModel, init.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray());
            }
        }

        private async Task Show(IMvxViewModel viewModel)
        {
            var initialize = viewModel.Initialize();
            Presenter.Show(new MvxViewModelRequest(viewModel));
            await initialize;
        }

        private async Task<TResult> ShowForResult<TResult>(IMvxViewModelResult<TResult> viewModel)
        {
            var source = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = source;
            await Show(viewModel);
            try
            {
                return (TResult)await source.Task;
            }
            catch (TaskCanceledException)
            {
                return default;
            }
        }
    }
}
