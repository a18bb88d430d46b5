// Stand-in for the maker's news server: answers ClientLorraRo's requests in-process from the data file
// (LORRARO_SERVER_DATA, else Server/newsserver.xml beside the library), read afresh for each request.
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using LorraRo.Models;

namespace LorraRo.Server
{
    internal static class NewsServer
    {
        internal static string DataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("LORRARO_SERVER_DATA");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Server", "newsserver.xml") : path;
            }
        }

        static DataSet Load()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(DataPath);
            return ds;
        }

        static IEnumerable<DataRow> Rows(DataSet ds, string table) =>
            ds.Tables.Contains(table) ? ds.Tables[table].Rows.Cast<DataRow>() : Enumerable.Empty<DataRow>();

        static string S(DataRow r, string column) =>
            r.Table.Columns.Contains(column) && r[column] != DBNull.Value ? r[column].ToString().Trim() : "";

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        // A country or language of "" matches every one; a null language is not asked.
        static IEnumerable<DataRow> News(DataSet ds, string country, string language) =>
            Rows(ds, "NEWSITEMS").Where(r => (country == "" || Same(S(r, "COUNTRY"), country))
                && (language == null || Same(S(r, "LANGUAGE"), language)));

        static DateTime Date(string s) =>
            DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime d)
                ? d : DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

        // Newest first, then the page asked for.
        static List<NewsItem> Page(IEnumerable<DataRow> rows, int offset, int limit) =>
            rows.OrderByDescending(r => Date(S(r, "PUBDATE"))).Skip(Math.Max(offset, 0)).Take(Math.Max(limit, 0))
                .Select(r => new NewsItem
                {
                    ID = S(r, "ID"), Title = S(r, "TITLE"), Content = S(r, "CONTENT"), description = S(r, "CONTENT"),
                    Link = S(r, "LINK"), ImageUrl = S(r, "IMAGEURL"), VideoUrl = S(r, "VIDEOURL"),
                    PublishDate = Date(S(r, "PUBDATE")), FeedType = "", PROVIDERNAME = S(r, "PROVIDERNAME"),
                    LOGOFILENAME = S(r, "LOGOFILENAME")
                }).ToList();

        static List<string> Distinct(IEnumerable<string> values) =>
            values.Where(v => v != "").Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(v => v, StringComparer.OrdinalIgnoreCase).ToList();

        static DataTable Table(string name, params string[] columns)
        {
            DataTable t = new DataTable(name);
            foreach (string c in columns)
                t.Columns.Add(c);
            return t;
        }

        // "" when the data can't be read.
        internal static string ProductStatus()
        {
            try { return Rows(Load(), "PRODUCT").Select(r => S(r, "STATUS")).FirstOrDefault() ?? ""; }
            catch { return ""; }
        }

        internal static List<string> Categories(string country, string language) =>
            News(Load(), country, language).Select(r => S(r, "CATEGORY")).Where(c => c != "").Distinct()
                .OrderBy(c => int.TryParse(c, out int n) ? n : int.MaxValue).ThenBy(c => c, StringComparer.Ordinal).ToList();

        internal static List<NewsItem> Search(string category, string country, string language, int offset, int limit) =>
            Page(News(Load(), country, language).Where(r => S(r, "CATEGORY") == category), offset, limit);

        // Words in the title or content: all or any of them, as whole words or anywhere in a word.
        internal static List<NewsItem> BroadSearch(string words, bool allWords, bool wholeWords, string country, int offset, int limit)
        {
            string[] w = words.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                return new List<NewsItem>();
            bool Has(string text, string word) => wholeWords
                ? Regex.IsMatch(text, @"(?<![\p{L}\p{M}\p{Nd}])" + Regex.Escape(word) + @"(?![\p{L}\p{M}\p{Nd}])", RegexOptions.IgnoreCase)
                : text.Contains(word, StringComparison.OrdinalIgnoreCase);
            return Page(News(Load(), country, null).Where(r =>
            {
                string text = S(r, "TITLE") + "\n" + S(r, "CONTENT");
                return allWords ? w.All(x => Has(text, x)) : w.Any(x => Has(text, x));
            }), offset, limit);
        }

        // The publisher's feeds in the language: NEWSCATEGORY plain, the rest encrypted, "" as DBNull; a relative
        // LINKURL is taken against the data file's folder.
        internal static DataTable Links(string publisherId, string language)
        {
            string[] columns = { "NEWSCATEGORY", "TITLE", "CONTENT", "PUBDATE", "LINK", "IMAGELINK", "VIDEOLINK", "LINKURL" };
            DataTable t = Table("NEWSLINKS", columns);
            Uri folder = new Uri(Path.GetDirectoryName(Path.GetFullPath(DataPath)) + Path.DirectorySeparatorChar);
            foreach (DataRow r in Rows(Load(), "NEWSLINKS").Where(r => S(r, "PUBLISHERID") == publisherId && Same(S(r, "LANGUAGE"), language)))
            {
                DataRow row = t.NewRow();
                foreach (string c in columns)
                {
                    string v = S(r, c);
                    if (c == "LINKURL" && v != "" && !Uri.TryCreate(v, UriKind.Absolute, out _))
                        v = new Uri(folder, v).AbsoluteUri;
                    row[c] = v == "" ? DBNull.Value : c == "NEWSCATEGORY" ? v : TextEncryption.Encrypt(v, AppGlobal.GetPassword);
                }
                t.Rows.Add(row);
            }
            return t;
        }

        internal static List<string> Countries() => Distinct(Rows(Load(), "NEWSITEMS").Select(r => S(r, "COUNTRY")));

        internal static List<string> Languages(string country) => Distinct(News(Load(), country, null).Select(r => S(r, "LANGUAGE")));

        // The country's publishers that have feeds in the language.
        internal static DataTable Publishers(string country, string language)
        {
            DataSet ds = Load();
            HashSet<string> withFeeds = Rows(ds, "NEWSLINKS").Where(r => Same(S(r, "LANGUAGE"), language)).Select(r => S(r, "PUBLISHERID")).ToHashSet();
            DataTable t = Table("PUBLISHERS", "ID", "NAME", "WEBSITE", "LOGOFILENAME");
            foreach (DataRow r in Rows(ds, "PUBLISHERS").Where(r => (country == "" || Same(S(r, "COUNTRY"), country)) && withFeeds.Contains(S(r, "ID"))))
                t.Rows.Add(S(r, "ID"), S(r, "NAME"), S(r, "WEBSITE"), S(r, "LOGOFILENAME"));
            return t;
        }

        internal static DataTable Communiques()
        {
            DataTable t = Table("COMMUNIQUE", "TITLE", "DATE", "MESSAGE");
            foreach (DataRow r in Rows(Load(), "COMMUNIQUE"))
                t.Rows.Add(S(r, "TITLE"), S(r, "DATE"), S(r, "MESSAGE"));
            return t;
        }
    }
}
