// Stand-in for Acr.UserDialogs: loading, toasts and prompts, shown and answered by the device.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Acr.UserDialogs
{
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
        void ShowLoading(string title = null);
        void HideLoading();
        void Toast(string title, TimeSpan? dismissTimer = null);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; }

        public static void Init(object activity) => Instance = new Dialogs();

        class Dialogs : IUserDialogs
        {
            bool loading;

            public void ShowLoading(string title = null)
            {
                loading = true;
                Host.Print("loading: " + title);
            }

            public void HideLoading()
            {
                if (loading)
                    Host.Print("loading hidden");
                loading = false;
            }

            /// <summary>
            /// The dismiss timer is ignored.
            /// </summary>
            public void Toast(string title, TimeSpan? dismissTimer = null) => Host.Print("toast: " + title);

            // The line typed answers; an empty line or the end of the input cancels.
            public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", CancellationToken? cancelToken = null)
            {
                // The title, button texts and cancel token are ignored, and the task is already
                // finished when it is returned.
                string text = Host.Ask("prompt: " + message + " (" + placeholder + ")");
                return Task.FromResult(new PromptResult(!string.IsNullOrEmpty(text), text ?? ""));
            }
        }
    }
}
