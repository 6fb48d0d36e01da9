using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dorsaria.Droid
{
    /// <summary>
    /// The cloud calls of the Settings page, made to the server that the Tokens_Uri setting names.
    /// Each gives null when the server refuses or can't be reached.
    /// </summary>
    public class DorsariaRemoteUserInfo
    {
        static readonly HttpClient client = new HttpClient();

        public static async Task<DorsariaRemoteUserInfo> FirstInit(string username, string password)
        {
            return await Post<object>("api/login", username, password) == null ? null : new DorsariaRemoteUserInfo();
        }

        public static Task<List<System_Appliance>> GetUserAppliaceList(string username, string password)
        {
            return Post<List<System_Appliance>>("api/appliances", username, password);
        }

        /// <summary>
        /// The appliance's device list as the JSON of a JsonDBObject, asked for with the user's token.
        /// </summary>
        public static async Task<string> GetRemoteJsonDB(string applianceID, string username)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, $"{AppSettings.Tokens_Uri}/api/appliances/{Uri.EscapeDataString(applianceID)}/devices");
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.GenerateToken(username));
                var response = await client.SendAsync(request);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        static async Task<T> Post<T>(string route, string username, string password) where T : class
        {
            try
            {
                var body = new StringContent(JsonConvert.SerializeObject(new { username, password }), Encoding.UTF8, "application/json");
                var response = await client.PostAsync($"{AppSettings.Tokens_Uri}/{route}", body);
                return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
