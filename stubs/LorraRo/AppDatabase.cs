// Stand-in for the maker's LorraRo framework: the app's local database, a small JSON file.
using System.Text.Json;

namespace LorraRo
{
    public class AppDatabase
    {
        public static string DatabasePath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorraRo", "appdatabase.json");

        static readonly object gate = new object();

        internal class Data
        {
            public bool SetupCompleted { get; set; }
            public string SelectedCountry { get; set; } = "";
            public string SelectedLanguage { get; set; } = "";
            public string DeviceID { get; set; } = "";
        }

        internal static Data Load()
        {
            lock (gate)
            {
                try
                {
                    if (File.Exists(DatabasePath))
                        return JsonSerializer.Deserialize<Data>(File.ReadAllText(DatabasePath)) ?? new Data();
                }
                catch { }
                return new Data();
            }
        }

        internal static void Change(Action<Data> change)
        {
            lock (gate)
            {
                Data d = Load();
                change(d);
                string folder = Path.GetDirectoryName(Path.GetFullPath(DatabasePath));
                Directory.CreateDirectory(folder);
                File.WriteAllText(DatabasePath, JsonSerializer.Serialize(d));
            }
        }

        public Task Update_UserSetUpCompletedStatus(bool completed)
        {
            Change(d => d.SetupCompleted = completed);
            return Task.CompletedTask;
        }

        static Task<string> Location(string value, bool decrypt) =>
            Task.FromResult(decrypt ? value : TextEncryption.Encrypt(value, AppGlobal.GetPassword));

        // The stand-in device knows its country (AppGlobal.GetUserCountryName) and no region or city.
        public Task<string> GetUserCountryName(bool decrypt) => Location(AppGlobal.GetUserCountryName, decrypt);
        public Task<string> GetUserRegionName(bool decrypt) => Location("", decrypt);
        public Task<string> GetUserCityName(bool decrypt) => Location("", decrypt);
    }
}
