/*
 * Sends JSON requests to AppSettings.ApiBaseUrl through one shared HttpClient and turns the
 * replies back into objects with Json.NET. Every request method rebases the caller's address
 * first, so only its path and query matter. The list getters build on GetAsync. GetAsync,
 * PostAsyncSingle, PutAsyncSingle and DeleteAsync throw on a failed status, while
 * PostAsyncSingleCity and PutTourPlanAsync read the body whatever the status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using JalneTix.Constants;
using JalneTix.Interfaces;
using Newtonsoft.Json;

namespace JalneTix.Services
{
    public class GenericRepository : IGenericRepository
    {
        /// <summary>
        /// One client is shared by all calls and all instances, instead of a new one per request.
        /// </summary>
        static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// Keeps the path and query of the given address and sends it to AppSettings.ApiBaseUrl.
        /// </summary>
        public static Uri Rebase(string uri)
        {
            // The given string must be an absolute address, because a relative one makes this
            // constructor throw UriFormatException.
            var source = new Uri(uri);
            return new Uri(new Uri(AppSettings.ApiBaseUrl.TrimEnd('/') + "/"), source.PathAndQuery.TrimStart('/'));
        }

        public async Task<ObservableCollection<T>> GetAsyncList<T>(string uri)
        {
            // A reply body of JSON null deserializes to null, and passing null to this constructor
            // throws.
            return new ObservableCollection<T>(await GetListAsyncList<T>(uri));
        }

        public Task<List<T>> GetListAsyncList<T>(string uri)
        {
            return GetAsync<List<T>>(uri);
        }

        public async Task<T> GetAsync<T>(string uri)
        {
            var response = await httpClient.GetAsync(Rebase(uri));
            // A non-success status throws HttpRequestException before the body is read, and
            // callers see that as an exception.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public async Task<T> PostAsyncSingle<T>(T data, string uri)
        {
            var response = await httpClient.PostAsync(Rebase(uri), Json(data));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public async Task<T> PostAsyncSingleCity<T>(T data, string uri)
        {
            var response = await httpClient.PostAsync(Rebase(uri), Json(data));
            // No status check is made here, so an error reply such as a refusal message is
            // deserialized into T like any other reply.
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public async Task<T> PutAsyncSingle<T>(T data, string uri)
        {
            var response = await httpClient.PutAsync(Rebase(uri), Json(data));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public async Task<string> DeleteAsync(string uri)
        {
            var response = await httpClient.DeleteAsync(Rebase(uri));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<string> PutTourPlanAsync<T>(ObservableCollection<T> data, string uri)
        {
            // Sent as a POST with no status check, so the caller gets the body text on success and
            // on failure alike.
            var response = await httpClient.PostAsync(Rebase(uri), Json(data));
            return await response.Content.ReadAsStringAsync();
        }

        static StringContent Json(object data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }
    }
}
