// Stand-in for the maker's LorraRo framework: the client of the news service, here the in-process stand-in
// server (Server/NewsServer.cs). Requests are positional lists of strings; values the app encrypts are decrypted.
using System.Data;
using LorraRo.Models;
using LorraRo.Server;

namespace LorraRo
{
    public class ClientLorraRo
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly HttpClient httpAnyCertificate = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true
        }) { Timeout = TimeSpan.FromSeconds(30) };

        // The server later requests go to; every one is this stand-in.
        internal LorraRoServers Server { get; private set; } = LorraRoServers.MAIN;

        static string At(List<string> data, int i) => data != null && i < data.Count && data[i] != null ? data[i].Trim() : "";
        static string Dec(List<string> data, int i) => TextEncryption.Decrypt(At(data, i), AppGlobal.GetPassword).Trim();
        static int Num(List<string> data, int i, int otherwise) => int.TryParse(At(data, i), out int n) ? n : otherwise;

        // A request to the server: null when offline or when the server fails, as over a network.
        static Task<T> Ask<T>(Func<T> request) where T : class
        {
            if (!AppGlobal.IsInternetAvailable)
                return Task.FromResult<T>(null);
            return Task.Run(() =>
            {
                try { return request(); }
                catch { return null; }
            });
        }

        // [Enc(country), Enc(language)]
        public Task<List<string>> GetCurrentNewsCategories(List<string> data) =>
            Ask(() => NewsServer.Categories(Dec(data, 0), Dec(data, 1)));

        // [category, "", "1", "0", limit, Enc(country), offset, Enc(language), "0"]
        public Task<IList<NewsItem>> SearchNewsItems(List<string> data) =>
            Ask<IList<NewsItem>>(() => NewsServer.Search(At(data, 0), Dec(data, 5), Dec(data, 7), Num(data, 6, 0), Num(data, 4, 50)));

        // [Enc(words), "1", "0", allWords, limit, Enc(country), offset, wholeWords]
        public Task<IList<NewsItem>> NewsItemsBroadSearch(List<string> data) =>
            Ask<IList<NewsItem>>(() => NewsServer.BroadSearch(Dec(data, 0), At(data, 3) == "1", At(data, 7) == "1", Dec(data, 5), Num(data, 6, 0), Num(data, 4, 50)));

        // [publisherId, Enc(language)]
        public Task<DataTable> GetActiveNewsLinks(List<string> data) => Ask(() => NewsServer.Links(At(data, 0), Dec(data, 1)));

        public Task<List<string>> GetNewsCountries() => Ask(NewsServer.Countries);

        // [Enc(country)]
        public Task<List<string>> GetNewsLanguages(List<string> data) => Ask(() => NewsServer.Languages(Dec(data, 0)));

        // [Enc(country), Enc(language)]
        public Task<DataTable> GetActiveNewsPublishers(List<string> data) => Ask(() => NewsServer.Publishers(Dec(data, 0), Dec(data, 1)));

        public Task<DataTable> GetCommuniques() => Ask(NewsServer.Communiques);

        // The body at the address (a file: URI is read from disk); "-11" when it can't be had.
        public async Task<string> ReadWebResponseStringAsync(string url, LorraRo_FileTypes type)
        {
            try
            {
                if (!AppGlobal.IsInternetAvailable || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                    return "-11";
                if (uri.IsFile)
                    return await File.ReadAllTextAsync(uri.LocalPath);
                using HttpResponseMessage response = await (AppGlobal.CanIgnoreSSL ? httpAnyCertificate : http).GetAsync(uri);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : "-11";
            }
            catch { return "-11"; }
        }

        // The stand-in is the only server.
        public Task<bool> ChangeToNextAvailableServiceServer() => Task.FromResult(false);

        public void SwitchServer(LorraRoServers server) => Server = server;

        // The ad service's stand-in serves no ads.
        public Task<List<List<string>>> GetLorraRoTenAdvertisements(List<string> data) => Task.FromResult<List<List<string>>>(null);
        public Task<List<List<string>>> GetLorraRoFiveAdvertisements(List<string> data) => Task.FromResult<List<List<string>>>(null);
    }
}
