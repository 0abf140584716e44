/*
 * Fetches the published version list on a thread-pool task and returns its first entry, or null
 * when the JSON array is empty; download or parse failures fault the returned task.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
namespace Renlezo.Util
{
    public class BackgroundVersionChecker
    {
        /// <summary>
        /// The dictionary's keys and values go into the query string and are URL-encoded; a null
        /// dictionary throws inside the task.
        /// </summary>
        public static Task<VersionDescription> GetLatestVersionAsync(Dictionary<string, string> queryParameters)
        {
            return Task.Run(() =>
            {
                string versionUrl = ProductVersionHelper.VersionJsonUrl;
                using (var client = new WebClient())
                {
                    // Example: {"os": "win x64"} gives "?os=win+x64"; an empty dictionary leaves
                    // the URL unchanged.
                    if (queryParameters.Count > 0)
                    {
                        versionUrl = versionUrl + "?" + string.Join("&", queryParameters.Select(pair => string.Format("{0}={1}", WebUtility.UrlEncode(pair.Key), WebUtility.UrlEncode(pair.Value))));
                    }

                    var versions = client.DownloadString(versionUrl);
                    return JsonConvert.DeserializeObject<VersionDescription[]>(versions).FirstOrDefault();

                }
            });
        }
    }
}
