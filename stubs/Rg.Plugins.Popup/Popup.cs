// Stand-in for the Rg.Plugins.Popup package, which no registry here serves: popup pages kept on
// their own stack above the app's navigation, as the real plug-in keeps them above the platform's.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center
    }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        /// <summary>
        /// Like the real plug-in, the page is added on the main thread's next turn, not at the call.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            var pushed = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                // Parented to the app's main page, so a popup's Navigation reaches the app's stack.
                page.Parent = Application.Current?.MainPage;
                _stack.Add(page);
                page.SendAppearing();
                pushed.SetResult(true);
            });
            return pushed.Task;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
            {
                return Task.FromException(new IndexOutOfRangeException("No Page in PopupStack"));
            }
            return RemovePageAsync(_stack[_stack.Count - 1], animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!_stack.Remove(page))
            {
                return Task.FromException(new InvalidOperationException("The page has not been pushed yet or has been removed already"));
            }
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}
