/*
 * Fetches a small text file whose first line gives a search endpoint, then queries that endpoint
 * for the search term and returns the raw reply as one string. Any exception, including a timeout,
 * is printed to the console and turned into an empty string.
 */
using System.Net.Http;

namespace EvviRex.Utils;

/// <summary>
/// This is a tool to easily search for the base structure's latitude and longitude on the ScenerySearch website.
/// </summary>
public static class GeoSearch
{
    /// <summary>
    /// One shared client serves every call, and its five-second timeout applies to each of the two
    /// requests.
    /// </summary>
    static readonly HttpClient httpClient = new() { Timeout = new TimeSpan(0, 0, 5) };

    public static async Task<string> GetGeoSearch(string search)
    {
        try
        {
			string url, searchResult;
            var message = await httpClient.GetAsync("https://www.scenerydesign.org/latest-release/geosearch.txt").ConfigureAwait(false);
            using(message)
            {
                var stream = await message.Content.ReadAsStreamAsync();
                using(StreamReader reader = new(stream))
                {
                    // For search "Oslo" this gives the first line plus
                    // "?q=Oslo&format=xml&limit=1", asking for at most one XML result.
                    url = await reader.ReadLineAsync() + "?q=" + search + "&format=xml&limit=1";

                    httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("EvviRex/1.0");
                    httpClient.DefaultRequestHeaders.Referrer = new Uri("https://www.scenerydesign.org");

                    var sm = await httpClient.GetAsync(url).ConfigureAwait(false);
                    using(sm)
                    {
                        stream = await sm.Content.ReadAsStreamAsync();
                        using(StreamReader sr = new(stream))
                        {
                            searchResult = string.Empty;

                            string? nextLine;
                            // Lines are joined with no separator, so the reply's line breaks are
                            // dropped.
                            while((nextLine = await sr.ReadLineAsync()) != null)
                            {
                                searchResult += nextLine;
                            }
                        }
                    }
                }
            }

            return searchResult;
        }
        catch(Exception e)
        {
			Console.WriteLine(e.Message);
            // An empty string here looks the same as an empty reply.
            return string.Empty;
        }
    }
}
