// Stand-in for the maker's LorraRo framework: AppGlobal (the app's settings and the stand-in device) and its enums.
using System.Globalization;
using System.Net.NetworkInformation;
using Microsoft.Maui.Devices;

namespace LorraRo
{
    public enum InitialisationStatus { RequiresSetUp, SetupCompleted, AppIsSetAsUnAvailable, AppVersionExpired, AppDisabled }
    public enum LorraRoServers { MAIN, TAMILNADU }
    public enum LorraRo_FileTypes { HOTNEWS }
    public enum DeviceAccessMedium { Phone }

    public interface IGraphicsServices { }
    public interface IDeviceServices { }
    public class GraphicsServices : IGraphicsServices { }
    public class DeviceServices : IDeviceServices { }

    public static class AppGlobal
    {
        static bool? internet;

        public static string ProductLogoFileName { get; set; } = "";
        public static string ProductID_Android { get; set; } = "";
        public static string ProductID_WinUI { get; set; } = "";
        public static string ProductID_iOS { get; set; } = "";
        public static string ProductID_macOS { get; set; } = "";
        public static bool CanIgnoreSSL { get; set; }

        public static Page AppMainPage { get; private set; }
        public static IGraphicsServices GraphicsServices { get; private set; }
        public static IDeviceServices DeviceServices { get; private set; }

        public static void InitialiseLorraRo(Page page, IGraphicsServices g, IDeviceServices d, bool x = false)
        {
            AppMainPage = page;
            GraphicsServices = g;
            DeviceServices = d;
        }

        public static InitialisationStatus? GetStartUpStatus()
        {
            switch (Server.NewsServer.ProductStatus().ToUpperInvariant())
            {
                case "UNAVAILABLE": return InitialisationStatus.AppIsSetAsUnAvailable;
                case "EXPIRED": return InitialisationStatus.AppVersionExpired;
                case "DISABLED": return InitialisationStatus.AppDisabled;
            }
            return AppDatabase.Load().SetupCompleted ? InitialisationStatus.SetupCompleted : InitialisationStatus.RequiresSetUp;
        }

        public static string UserSelectedCountryName
        {
            get => AppDatabase.Load().SelectedCountry ?? "";
            set => AppDatabase.Change(d => d.SelectedCountry = value ?? "");
        }

        public static string UserSelectedLanguage
        {
            get => AppDatabase.Load().SelectedLanguage ?? "";
            set => AppDatabase.Change(d => d.SelectedLanguage = value ?? "");
        }

        // The stand-in device's country: its region's English name, "" for the invariant region.
        public static string GetUserCountryName
        {
            get
            {
                try
                {
                    RegionInfo r = RegionInfo.CurrentRegion;
                    return r.TwoLetterISORegionName == "IV" ? "" : r.EnglishName.ToUpperInvariant();
                }
                catch { return ""; }
            }
        }

        public static bool IsInternetAvailable
        {
            get => internet ?? NetworkInterface.GetIsNetworkAvailable();
            set => internet = value;
        }

        public static void DisplayAlert(string title, string message, string ok, string cancel, AppPathType type)
        {
            Console.WriteLine($"{title}: {message}");
            Application app = Application.Current;
            if (app == null || app.Dispatcher == null)
                return;
            app.Dispatcher.Dispatch(() =>
            {
                Page page = app.Windows.Count > 0 ? app.Windows[0].Page : null;
                if (page == null)
                    return;
                if (string.IsNullOrEmpty(cancel))
                    _ = page.DisplayAlert(title, message, ok);
                else
                    _ = page.DisplayAlert(title, message, ok, cancel);
            });
        }

        // The key that the app and the news server share for TextEncryption.
        public static string GetPassword => "HotNews-LorraRo-StandIn-Key";
        public static string GetActiveWebSiteURL { get; } = "https://hotnews.example";

        public static string GetDeviceID()
        {
            string id = AppDatabase.Load().DeviceID;
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
                AppDatabase.Change(d => d.DeviceID = id);
            }
            return id;
        }

        public static string GetProductID() => ProductID_Android;
        public static DeviceAccessMedium GetUserDeviceAccessMedium() => DeviceAccessMedium.Phone;
        public static DisplayOrientation ScreenDisplayOrientation => DisplayOrientation.Portrait;
        public static bool LorraRoAdvertisementStatus => false;
        public static string GetAppIconPath(string name) => name;

        static string[] Words(string text) => (text ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

        public static int WordCount(string text) => Words(text).Length;

        // "UNITED KINGDOM" -> "UK" ("U.K." when dotted).
        public static string Abbreviate(string text, bool dotted) =>
            string.Concat(Words(text).Select(w => char.ToUpperInvariant(w[0]) + (dotted ? "." : "")));

        // "UNITED KINGDOM" -> "United Kingdom".
        public static string GetFirstCharUpperCaseWords(string text) =>
            string.Join(" ", Words(text).Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1).ToLowerInvariant()));
    }
}
