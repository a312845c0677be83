// Stand-in for the Acr.UserDialogs package: the phone's pop-up alerts, confirms, prompts and
// loading overlay. Only the members the app calls.
//
// Settings:
//   UserDialogs.Instance (static, settable) - the dialogs in use. The phone host sets a console
//     implementation, which the tests also use. Left unset, a do-nothing default answers:
//     alerts return at once, ConfirmAsync gives false, PromptAsync gives Ok = false.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public enum InputType
    {
        Default,
        Email,
        Name,
        Number,
        Password,
        Phone
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Placeholder { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public InputType InputType { get; set; } = InputType.Default;
        public int? AndroidStyleId { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        private static IUserDialogs _instance;

        /// <summary>The dialogs in use; a do-nothing default until something is set.</summary>
        public static IUserDialogs Instance
        {
            get => _instance ?? (_instance = new NoDialogs());
            set => _instance = value;
        }
    }

    /// <summary>The default when nothing is set: shows nothing, declines every question.</summary>
    internal sealed class NoDialogs : IUserDialogs
    {
        public IDisposable Alert(string message, string title = null, string okText = null) => new Nothing();

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            => Task.CompletedTask;

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            => Task.FromResult(false);

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
            => Task.FromResult(new PromptResult(false, null));

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
        }

        public void HideLoading()
        {
        }

        private sealed class Nothing : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
