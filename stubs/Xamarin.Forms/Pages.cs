// Stand-in for Xamarin.Forms' pages, navigation and application: push, pop and remove with the
// appearing/disappearing calls a phone makes, the back button, and alerts answered by the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates Xamarin.Forms navigation. A NavigationPage keeps its pages in a list. Each push,
    /// pop or removal of the shown page goes through Show, which sends disappearing to the old top
    /// page and appearing to the new one, but only after the navigation page itself has appeared.
    /// The hardware back button is passed to the shown page first and otherwise pops it.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        void RemovePage(Page page);
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Page));

        public string Title { get; set; }
        public Thickness Padding { get => Get<Thickness>(PaddingProperty); set => SetValue(PaddingProperty, value); }

        // A page keeps the navigation of the NavigationPage that last held it.
        internal NavigationPage navigation;
        public INavigation Navigation => navigation;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        internal virtual void SendAppearing()
        {
            OnAppearing();
            Internals.Host.Rendered?.Invoke(this);
        }

        internal virtual void SendDisappearing() => OnDisappearing();
        internal virtual bool SendBackButtonPressed() => OnBackButtonPressed();

        public Task DisplayAlert(string title, string message, string cancel)
        {
            Internals.Host.Ask("alert: " + Describe(title, message) + " [" + cancel + "]");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Xamarin.Forms shows a dialog and completes the task when the user taps a button. This
        /// stub asks the host at once and returns a finished task that is true only when the answer
        /// equals accept, ignoring case.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            string answer = Internals.Host.Ask("alert: " + Describe(title, message) + " [" + accept + "|" + cancel + "]");
            return Task.FromResult(string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase));
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var options = new[] { cancel, destruction }.Concat(buttons).Where(b => b != null);
            return Task.FromResult(Internals.Host.Ask("choose: " + title + " [" + string.Join("|", options) + "]"));
        }

        static string Describe(string title, string message) => title == null ? message : title + ": " + message;
    }

    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create<ContentPage, View>("Content", null, (p, o, n) => ScrollView.Reparent(p, o, n));
        public View Content { get => Get<View>(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public class NavigationPage : Page, INavigation
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        readonly List<Page> stack = new List<Page>();
        bool shown;

        public NavigationPage(Page root)
        {
            Add(root);
        }

        public Page RootPage => stack[0];
        public Page CurrentPage => stack[stack.Count - 1];
        public IReadOnlyList<Page> NavigationStack => stack.ToList();
        internal override IEnumerable<Element> LogicalChildren => new Element[] { CurrentPage };

        void Add(Page page)
        {
            page.Parent = this;
            page.navigation = this;
            stack.Add(page);
        }

        void Remove(Page page)
        {
            stack.Remove(page);
            page.Parent = null;
        }

        internal override void SendAppearing()
        {
            shown = true;
            CurrentPage.SendAppearing();
        }

        internal override void SendDisappearing() => CurrentPage.SendDisappearing();

        // The hardware back button: the shown page may handle it, else it is popped; on the root the app closes.
        internal override bool SendBackButtonPressed()
        {
            if (CurrentPage.SendBackButtonPressed())
                return true;
            if (stack.Count == 1)
                return false;
            PopAsync();
            return true;
        }

        void Show(Action change)
        {
            Page before = CurrentPage;
            if (shown)
                before.SendDisappearing();
            change();
            if (shown)
                CurrentPage.SendAppearing();
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// The animated flag is ignored here. The page is added before the method returns, and the
        /// task is already complete, whereas Xamarin.Forms completes it after the transition.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            Show(() => Add(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            Page top = CurrentPage;
            if (stack.Count == 1)
                return Task.FromResult<Page>(null);
            Show(() => Remove(top));
            return Task.FromResult(top);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (stack.Count > 1)
                Show(() => { while (stack.Count > 1) Remove(CurrentPage); });
            return Task.CompletedTask;
        }

        public void RemovePage(Page page)
        {
            if (page == RootPage)
                throw new InvalidOperationException("The root page can't be removed");
            if (page == CurrentPage)
                Show(() => Remove(page));
            else
                Remove(page);
        }
    }

    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                mainPage = value;
                value.Parent = this;
            }
        }

        internal override IEnumerable<Element> LogicalChildren => new Element[] { MainPage };
    }
}
