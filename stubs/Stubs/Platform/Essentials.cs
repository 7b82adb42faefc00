// Stands in for the platform implementations of MAUI Essentials: file preferences, device, display, folders, app info, e-mail, file picker.
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace Stubs
{
    sealed class FilePreferences : IPreferences
    {
        readonly string mPath;
        readonly Dictionary<string, Dictionary<string, string>> mStore;

        public FilePreferences(string path)
        {
            mPath = path;
            mStore = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path))
                : new Dictionary<string, Dictionary<string, string>>();
        }

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (mStore)
            {
                return Shared(sharedName).ContainsKey(key);
            }
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (mStore)
            {
                Shared(sharedName).Remove(key);
                Save();
            }
        }

        public void Clear(string sharedName = null)
        {
            lock (mStore)
            {
                Shared(sharedName).Clear();
                Save();
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (mStore)
            {
                if (value == null)
                {
                    Shared(sharedName).Remove(key);
                }
                else
                {
                    Shared(sharedName)[key] = value switch
                    {
                        DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                        DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                        _ => value.ToString()
                    };
                }
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (mStore)
            {
                if (!Shared(sharedName).TryGetValue(key, out string s))
                {
                    return defaultValue;
                }
                Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                object value = t == typeof(DateTime) ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture))
                    : t == typeof(DateTimeOffset) ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture)
                    : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                return (T)value;
            }
        }

        Dictionary<string, string> Shared(string sharedName)
        {
            string name = sharedName ?? "";
            if (!mStore.TryGetValue(name, out Dictionary<string, string> values))
            {
                values = new Dictionary<string, string>();
                mStore[name] = values;
            }
            return values;
        }

        void Save()
        {
            File.WriteAllText(mPath, JsonSerializer.Serialize(mStore));
        }
    }

    sealed class StandInDeviceInfo : IDeviceInfo
    {
        readonly bool mPhone;

        public StandInDeviceInfo(bool phone)
        {
            mPhone = phone;
        }

        /// <summary>
        /// Model and manufacturer are fixed text here, whereas MAUI reports the actual device's.
        /// </summary>
        public string Model => "Stand-in";

        public string Manufacturer => "Stand-in";

        public string Name => Environment.MachineName;

        public string VersionString => Version.ToString();

        public Version Version => Environment.OSVersion.Version;

        /// <summary>
        /// Platform and idiom follow only the phone flag, whatever machine runs this, unlike MAUI,
        /// which reports the real platform.
        /// </summary>
        public DevicePlatform Platform => mPhone ? DevicePlatform.Android : DevicePlatform.WinUI;

        public DeviceIdiom Idiom => mPhone ? DeviceIdiom.Phone : DeviceIdiom.Desktop;

        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class StandInDeviceDisplay : IDeviceDisplay
    {
        public StandInDeviceDisplay(bool phone)
        {
            // The display is a fixed size chosen by the phone flag, not read from the screen as
            // MAUI does.
            MainDisplayInfo = phone
                ? new DisplayInfo(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0)
                : new DisplayInfo(1920, 1080, 1, DisplayOrientation.Landscape, DisplayRotation.Rotation0);
        }

        public bool KeepScreenOn { get; set; }

        public DisplayInfo MainDisplayInfo { get; }

        /// <summary>
        /// Handlers are dropped and the event never fires, while MAUI raises it when the display
        /// changes; KeepScreenOn is only stored.
        /// </summary>
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged
        {
            add { }
            remove { }
        }
    }

    sealed class StandInFileSystem : IFileSystem
    {
        public string CacheDirectory => PlatformStandIn.Folder("Cache");

        public string AppDataDirectory => PlatformStandIn.Folder("AppData");

        public Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            return Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        }

        public Task<bool> AppPackageFileExistsAsync(string filename)
        {
            return Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
        }
    }

    // The app's name and version are those of the assembly that holds the running Application.
    sealed class StandInAppInfo : IAppInfo
    {
        static AssemblyName App => (Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly()).GetName();

        public string PackageName => App.Name;

        public string Name => App.Name;

        public string VersionString => Version.ToString();

        public Version Version => App.Version;

        public string BuildString => Version.Build.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Always Light here, unlike MAUI, which reports the system's theme.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        /// <summary>
        /// Does nothing, where MAUI opens the app's settings page.
        /// </summary>
        public void ShowSettingsUI()
        {
        }
    }

    // The e-mail composer: each message goes to its own folder under Outbox, with copies of its attachments.
    sealed class StandInEmail : IEmail
    {
        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage message)
        {
            string folder = Path.Combine(PlatformStandIn.Folder("Outbox"), DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff"));
            Directory.CreateDirectory(folder);
            List<string> lines = new List<string>
            {
                "To: " + string.Join("; ", message?.To ?? new List<string>()),
                "Cc: " + string.Join("; ", message?.Cc ?? new List<string>()),
                "Bcc: " + string.Join("; ", message?.Bcc ?? new List<string>()),
                "Subject: " + message?.Subject,
                "Format: " + message?.BodyFormat,
                "",
                message?.Body
            };
            File.WriteAllLines(Path.Combine(folder, "message.txt"), lines);
            foreach (EmailAttachment attachment in message?.Attachments ?? new List<EmailAttachment>())
            {
                File.Copy(attachment.FullPath, Path.Combine(folder, Path.GetFileName(attachment.FullPath)), true);
            }
            return Task.CompletedTask;
        }
    }

    sealed class StandInFilePicker : IFilePicker
    {
        public Task<FileResult> PickAsync(PickOptions options = null)
        {
            string path = PlatformStandIn.Ask("Open file: " + options?.PickerTitle, null);
            return Task.FromResult(path == null ? null : new FileResult(path));
        }

        /// <summary>
        /// Gives at most one file, unlike MAUI, which lets several be chosen.
        /// </summary>
        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            FileResult result = await PickAsync(options);
            return result == null ? null : new[] { result };
        }
    }
}
