// Stands in for CommunityToolkit.Maui's Popup (the v7-v11 API) and its ShowPopupAsync extensions.
using CommunityToolkit.Maui.Core;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

        readonly TaskCompletionSource<object> mResult = new TaskCompletionSource<object>();

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Size and Anchor are stored but never read here, unlike the toolkit, which sizes the
        /// popup and places it by its anchor.
        /// </summary>
        public Size Size { get; set; }

        public View Anchor { get; set; }

        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        public Task<object> Result => mResult.Task;

        public event EventHandler<PopupOpenedEventArgs> Opened;

        public void Close(object result = null)
        {
            _ = CloseAsync(result);
        }

        public Task CloseAsync(object result = null, CancellationToken token = default)
        {
            return OnClosed(result, false, token);
        }

        protected virtual Task OnClosed(object result, bool wasDismissedByTappingOutsideOfPopup, CancellationToken token = default)
        {
            PopupExtensions.sOpen.Remove(this);
            mResult.TrySetResult(result);
            return Task.CompletedTask;
        }

        protected virtual Task OnDismissedByTappingOutsideOfPopup(CancellationToken token = default)
        {
            return OnClosed(null, true, token);
        }

        internal Task<object> Show(CancellationToken token)
        {
            if (token.CanBeCanceled)
            {
                token.Register(() =>
                {
                    PopupExtensions.sOpen.Remove(this);
                    mResult.TrySetCanceled(token);
                });
            }
            PopupExtensions.sOpen.Add(this);
            Opened?.Invoke(this, PopupOpenedEventArgs.Empty);
            return mResult.Task;
        }

        internal Task TapOutside()
        {
            return CanBeDismissedByTappingOutsideOfPopup ? OnDismissedByTappingOutsideOfPopup() : Task.CompletedTask;
        }
    }

    public static class PopupExtensions
    {
        internal static readonly List<Popup> sOpen = new List<Popup>();

        /// <summary>
        /// The page is ignored and nothing appears on screen: the popup only joins the open list
        /// and raises Opened, where the toolkit shows it over the page.
        /// </summary>
        public static Task<object> ShowPopupAsync<TPopup>(this Page page, TPopup popup, CancellationToken token = default) where TPopup : Popup
        {
            return popup.Show(token);
        }
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    public static class PopupExtensions
    {
        public static Task<object> ShowPopupAsync(this Page page, CommunityToolkit.Maui.Views.Popup popup, CancellationToken token = default)
        {
            return CommunityToolkit.Maui.Views.PopupExtensions.ShowPopupAsync(page, popup, token);
        }
    }
}

namespace CommunityToolkit.Maui.Core
{
    public class PopupOpenedEventArgs : EventArgs
    {
        public static new PopupOpenedEventArgs Empty { get; } = new PopupOpenedEventArgs();
    }
}
