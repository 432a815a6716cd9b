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
            var viewModel = Construct<TViewModel>();
            viewModel.Prepare();
            await viewModel.Initialize();
            await Show(viewModel, presentationBundle);
            return true;
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Construct<TViewModel>();
            viewModel.Prepare();
            viewModel.Prepare(param);
            await viewModel.Initialize();
            await Show(viewModel, presentationBundle);
            return true;
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = Construct<TViewModel>();
            var completion = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = completion;
            viewModel.Prepare();
            viewModel.Prepare(param);
            await viewModel.Initialize();
            await Show(viewModel, presentationBundle);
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

        private static Task<bool> Show(IMvxViewModel viewModel, IMvxBundle presentationBundle)
        {
            var request = new MvxViewModelRequest(viewModel.GetType(), presentationBundle) { ViewModelInstance = viewModel };
            return Presenter.Show(request);
        }
    }
}
