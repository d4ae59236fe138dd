// Stand-in for the Android host's platform services (005's DialogService, Connectivity, CurrentPosition, SQLiteAndroid,
// UserContactsService, ImageUtilities, DeviceOrientation, DeviceInfo, DoApplicationUpgrade, CloseApplication,
// GrantLocationPermission, AndroidForceKeyboardDismissalService) and the start that SplashActivity and MainActivity make.
// Plain stand-ins: dialogs show on the text screen, the phone is online, its position and files come from settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;
using TelviVo.DataAccess.Enums;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Model;
using TelviVo.DataAccess.Repository;
using TelviVo.DataModel.TransferObjects;
using TelviVo.Droid;
using TelviVo.Services;
using TelviVo.Services.Interfaces;
using TelviVo.SQLiteAccess.Interface;
using TelviVo.SQLiteAccess.Repository;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelviVo.AndroidHost
{
    public partial class Host
    {
        /// <summary>Boots the app as the phone does: SplashActivity.OnStart, then MainActivity.OnCreate.</summary>
        public static Host Start(string dataDir)
        {
            // A second start in one process (tests) opens its own data folder and pages, as a new process would.
            if (Current != null)
            {
                // A test class's end may have closed it already, for the next class to open its own.
                if (SQLiteAndroid.IsOpen)
                    SQLiteDatabaseBase.Database = null;
                IoCService.Reset();
                Connectivity._online = true;
                // Messages reach only the new app (the earlier app's view models may still be alive).
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            SQLiteAndroid.DataDir = Path.GetFullPath(dataDir);
            Renderers.Register();
            DependencyService.Register<IDialogService, DialogService>();
            DependencyService.Register<INetworkConnection, Connectivity>();
            DependencyService.Register<ICurrentPosition, CurrentPosition>();
            DependencyService.Register<ISQLite, SQLiteAndroid>();
            DependencyService.Register<IUserContactsService, UserContactsService>();
            DependencyService.Register<IImageUtilities, ImageUtilities>();
            DependencyService.Register<IDeviceOrientation, DeviceOrientation>();
            DependencyService.Register<IDeviceInfo, DeviceInfo>();
            DependencyService.Register<IDoApplicationUpgrade, DoApplicationUpgrade>();
            DependencyService.Register<ICloseApplication, CloseApplication>();
            DependencyService.Register<IGrantLocationPermission, GrantLocationPermission>();
            DependencyService.Register<IDateTimeLocalization, DateTimeLocalization>();
            DependencyService.Register<IForceKeyboardDismissalService, ForceKeyboardDismissalService>();
            return Start(dataDir, () =>
            {
                // The longer side of the screen, in dp, is the height.
                App.ScreenWidth = (int)Device.Info.ScaledScreenSize.Width;
                App.ScreenHeight = (int)Device.Info.ScaledScreenSize.Height;
                return new App();
            });
        }
    }

    public class DialogService : IDialogService
    {
        Dialog _loadingView;

        public void PresentOKAlert(string title, string content, string cancel = "Ok")
        {
            HideLoading();
            Device.BeginInvokeOnMainThread(() => Host.Current.Show(new Dialog { Kind = "alert", Title = title, Message = content, Buttons = new[] { cancel } }));
        }

        /// <summary>As on the phone, a dialog dismissed with Back answers as its first button.</summary>
        Task<T> Ask<T>(string title, string content, string[] buttons, Func<int, T> result)
        {
            HideLoading();
            var task = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(() => Host.Current.Show(new Dialog
            {
                Kind = "alert",
                Title = title,
                Message = content,
                Buttons = buttons,
                Answer = i => task.TrySetResult(result(i < 0 ? 0 : i))
            }));
            return task.Task;
        }

        public Task<bool> PresentOKCancelAlert(string title, string content, string cancel = "Cancel", string ok = "Ok")
            => Ask(title, content, new[] { cancel, ok }, i => i == 1);

        public Task<int> Present3ButtonAlert(string title, string content, string cancel = "Cancel", string action = "Action", string action2 = "Action2")
            => Ask(title, content, new[] { cancel, action, action2 }, i => i);

        public void ShowLoading(string title = "Loading...", string message = "Please Wait", bool showLoading = false)
        {
            if (_loadingView != null)
                HideLoading();
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_loadingView != null)
                    Host.Current.Hide(_loadingView);
                _loadingView = new Dialog { Kind = "loading", Title = title, Message = message, Cancelable = false };
                Host.Current.Show(_loadingView);
            });
        }

        public void HideLoading()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_loadingView != null)
                    Host.Current.Hide(_loadingView);
                _loadingView = null;
            });
        }

        public void SetTitleAndMessage(string title = "", string message = "")
        {
            if (_loadingView != null)
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_loadingView == null)
                        return;
                    if (!string.IsNullOrWhiteSpace(title))
                        _loadingView.Title = title;
                    if (!string.IsNullOrWhiteSpace(message))
                        _loadingView.Message = message;
                });
        }
    }

    /// <summary>The phone's network state: online unless a test turns it off with Change.</summary>
    public class Connectivity : INetworkConnection
    {
        internal static bool _online = true;

        public bool IsConnected => _online;

        /// <summary>What the connectivity broadcast does on the phone when the network comes or goes.</summary>
        public static void Change(bool online)
        {
            _online = online;
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send(new object(), "Connectivity:RefreshSearchCard", !online);
                if (online)
                    Task.Run(() => new TelviVo.DataAccess.UoW.UoW().Synchronizes.UploadDataAsync(false));
            });
        }
    }

    /// <summary>The position from the settings TELVIVO_LAT and TELVIVO_LON (default: a point near the seed data's places).</summary>
    public class CurrentPosition : ICurrentPosition
    {
        public Position GetPosition() => GetCurrentPositionAsync().Result;

        public Task<Position> GetCurrentPositionAsync() => Task.FromResult(new Position
        {
            Latitude = double.Parse(Environment.GetEnvironmentVariable("TELVIVO_LAT") ?? "47.6062", CultureInfo.InvariantCulture),
            Longitude = double.Parse(Environment.GetEnvironmentVariable("TELVIVO_LON") ?? "-122.3321", CultureInfo.InvariantCulture)
        });
    }

    /// <summary>The database file in the data folder, opened as SQLiteAndroid opens it; pictures go in its Pictures folder.</summary>
    public class SQLiteAndroid : ISQLite
    {
        public static string DataDir;
        static SQLiteConnection _connection;

        /// <summary>Whether the connection last handed out is still open (closing it clears its handle).</summary>
        public static bool IsOpen => _connection?.Handle != null;

        public SQLiteConnection GetConnection()
        {
            ImageRepository.ImagePath = Directory.CreateDirectory(Path.Combine(DataDir, "Pictures")).FullName;
            return _connection = new SQLiteConnection(Path.Combine(DataDir, "SiteTools.db"),
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
        }
    }

    /// <summary>The address book: contacts.txt in the data folder, one e-mail address a line; the contact picker is a dialog.</summary>
    public class UserContactsService : IUserContactsService
    {
        static List<MobileUserContact> Contacts()
        {
            var file = Path.Combine(SQLiteAndroid.DataDir, "contacts.txt");
            return (File.Exists(file) ? File.ReadAllLines(file) : new string[0]).Where(l => l.Trim().Length > 0)
                .Select(l => new MobileUserContact { Contact_DisplayName = l.Trim(), Contact_EmailId = l.Trim() }).ToList();
        }

        public Task<bool> CanAccessAddressBook() => Task.FromResult(true);

        public Task<IEnumerable<MobileUserContact>> GetAllContacts() => Task.FromResult<IEnumerable<MobileUserContact>>(Contacts());

        public Task<IEnumerable<MobileUserContact>> GetAllContactsWithEmailAddresses() => GetAllContacts();

        public Task<List<string>> SelectEmailFromContacts()
        {
            var task = new TaskCompletionSource<List<string>>();
            var emails = Contacts().Select(c => c.Contact_EmailId).ToArray();
            Device.BeginInvokeOnMainThread(() => Host.Current.Show(new Dialog
            {
                Kind = "contacts",
                Title = "Choose a contact",
                Buttons = emails,
                Answer = i => task.SetResult(i < 0 ? null : new List<string> { emails[i] })
            }));
            return task.Task;
        }
    }

    /// <summary>Pictures are saved in the data folder's Pictures; no image library here, so images keep their pixels.</summary>
    public class ImageUtilities : IImageUtilities
    {
        public string SavePictureToDisk(Stream imageStream, bool isSignature = false, string filename = null)
        {
            var name = string.IsNullOrWhiteSpace(filename)
                ? "Picture-" + DateTime.Now.ToString("dd-MM-yyyy_HH.mm.ss") + (isSignature ? "_Signature.jpeg" : ".jpeg")
                : filename;
            var path = Path.Combine(ImageRepository.ImagePath, name);
            for (int i = 2; File.Exists(path); i++)
                path = Path.Combine(ImageRepository.ImagePath, Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name));
            using (var file = File.Create(path))
                imageStream.CopyTo(file);
            return path;
        }

        public void DeleteImage(string path) => File.Delete(path);

        public void CreateNoMediaFile() => File.WriteAllBytes(Path.Combine(ImageRepository.ImagePath, ".nomedia"), new byte[0]);

        public int GetImageRotation(string fileName) => 0;

        static byte[] Read(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return bytes.ToArray();
        }

        public byte[] DoResizeImage(Stream imageStream, int height, int width) => Read(imageStream);

        public byte[] RotateImage(Stream imageStream, int rotationDegrees) => Read(imageStream);

        public byte[] CompressImage(byte[] byteArray) => byteArray;

        /// <summary>Width and height from a PNG or JPEG header; an empty size when unreadable.</summary>
        public ImageSize GetImageSize(Stream imageStream)
        {
            var b = Read(imageStream);
            int Big(int at, int n) => Enumerable.Range(at, n).Aggregate(0, (v, i) => v << 8 | b[i]);
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
                return new ImageSize { Width = Big(16, 4), Height = Big(20, 4) };
            for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + Big(i + 2, 2))
                if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3)
                    return new ImageSize { Height = Big(i + 5, 2), Width = Big(i + 7, 2) };
            return new ImageSize();
        }

        public Task<string> GetFilePathAsync(FileResult fileResult) => Task.FromResult(fileResult.FullPath);
    }

    public class DeviceOrientation : IDeviceOrientation
    {
        public DeviceOrientations GetOrientation() => DeviceOrientations.Portrait;
    }

    public class DeviceInfo : IDeviceInfo
    {
        public DeviceInformation GetInformation() => new DeviceInformation
        {
            AppId = Environment.MachineName,
            Id = Environment.MachineName,
            Idiom = Device.Idiom.ToString(),
            Model = "AndroidHost",
            Platform = Device.RuntimePlatform,
            Version = "9",
            VersionName = "Pie"
        };
    }

    /// <summary>No app store here: the screen tells that the store was opened.</summary>
    public class DoApplicationUpgrade : IDoApplicationUpgrade
    {
        public void Upgrade() => Host.Current.Note("opened the app store to upgrade");
    }

    /// <summary>The process is killed on the phone: the host stops without sending the app to sleep.</summary>
    public class CloseApplication : ICloseApplication
    {
        public void Close() => Host.Current.Close(false);
    }

    public class GrantLocationPermission : IGrantLocationPermission
    {
        public bool HasLocationPermission() => true;
    }

    /// <summary>No soft keyboard on the text screen; `type` already leaves the field unfocused.</summary>
    public class ForceKeyboardDismissalService : IForceKeyboardDismissalService
    {
        public void DismissKeyboard()
        {
        }
    }
}
