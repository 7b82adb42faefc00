// Stands in for CommunityToolkit.Maui: UseMauiCommunityToolkit, HideKeyboardAsync, SelectAllTextBehavior, FileSaver and the namespaces imported without use.
namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Registers nothing and returns the builder unchanged, where the toolkit adds its handlers
        /// and services to it.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        /// <summary>
        /// Only unfocuses the view and always reports true, ignoring the token, where the toolkit
        /// asks the platform to hide its soft keyboard.
        /// </summary>
        public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token)
        {
            (targetView as VisualElement)?.Unfocus();
            return Task.FromResult(true);
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class SelectAllTextBehavior : Behavior<InputView>
    {
        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Focused += OnFocused;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.Focused -= OnFocused;
            base.OnDetachingFrom(bindable);
        }

        static void OnFocused(object sender, FocusEventArgs e)
        {
            InputView view = (InputView)sender;
            view.CursorPosition = 0;
            view.SelectionLength = view.Text?.Length ?? 0;
        }
    }
}

namespace CommunityToolkit.Maui.Storage
{
    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default);
    }

    public record FileSaverResult(string FilePath, Exception Exception)
    {
        public bool IsSuccessful => Exception is null;

        public void EnsureSuccess()
        {
            if (!IsSuccessful)
            {
                throw Exception;
            }
        }
    }

    // The save dialog: a scripted answer gives the path (null: cancel); unanswered, the file goes where the caller proposes.
    public sealed class FileSaver : IFileSaver
    {
        public static IFileSaver Default { get; } = new FileSaver();

        public async Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
                string path = Stubs.PlatformStandIn.Ask("Save file: " + fileName, Path.Combine(initialPath, fileName));
                if (path == null)
                {
                    return new FileSaverResult(null, new OperationCanceledException("The save was cancelled."));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream fs = File.Create(path))
                {
                    // The whole stream is saved, also one its caller has just written to.
                    if (stream.CanSeek)
                    {
                        stream.Position = 0;
                    }
                    await stream.CopyToAsync(fs, cancellationToken);
                }
                return new FileSaverResult(path, null);
            }
            catch (Exception ex)
            {
                return new FileSaverResult(null, ex);
            }
        }
    }
}

namespace CommunityToolkit.Maui.Alerts { internal static class Placeholder { } }
namespace CommunityToolkit.Maui.ApplicationModel { internal static class Placeholder { } }
namespace CommunityToolkit.Maui.Converters { internal static class Placeholder { } }
namespace CommunityToolkit.Maui.Core.Extensions { internal static class Placeholder { } }
