// Stand-in for MvvmCross navigation (not served here): only the members MelneTix calls.
using System;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>;
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter, TResult>;
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private static IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel
        {
            await Open(Construct<TViewModel>(), null, presentationBundle);
            return true;
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Construct<TViewModel>();
            await Open(viewModel, () => viewModel.Prepare(param), presentationBundle);
            return true;
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = Construct<TViewModel>();
            var completion = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = completion;
            await Open(viewModel, () => viewModel.Prepare(param), presentationBundle);
            try
            {
                return await completion.Task is TResult result ? result : default;
            }
            catch (OperationCanceledException)
            {
                return default;
            }
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            return Presenter.Close(viewModel);
        }

        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
        {
            // Detached while closing, so a ViewDestroy during the close does not cancel the waiting caller.
            var completion = viewModel.CloseCompletionSource;
            viewModel.CloseCompletionSource = null;
            if (!await Presenter.Close(viewModel))
            {
                viewModel.CloseCompletionSource = completion;
                return false;
            }
            completion?.TrySetResult(result);
            return true;
        }

        private static TViewModel Construct<TViewModel>()
        {
            return (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
        }

        // Prepare, then Prepare(parameter) where there is one, then Initialize, then the presenter shows it.
        private static async Task Open(IMvxViewModel viewModel, Action prepareWithParameter, IMvxBundle presentationBundle)
        {
            viewModel.Prepare();
            prepareWithParameter?.Invoke();
            // Initialize is awaited here before the presenter shows the view model, whereas
            // MvvmCross starts Initialize as a task and shows the view without waiting for it.
            await viewModel.Initialize();
            var request = new MvxViewModelRequest(viewModel.GetType(), presentationBundle) { ViewModelInstance = viewModel };
            await Presenter.Show(request);
        }
    }
}
