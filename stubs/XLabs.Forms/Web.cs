// Stand-in of the XLabs REST client over HttpClient: GET without a body, POST with the object as
// JSON (an empty body without one); every reply is read back with the given serializer.
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using XLabs.Serialization;

namespace XLabs.Web
{
    public interface IRestClient
    {
        void AddHeader(string key, string value);
        void RemoveHeader(string key);
        Task<T> GetAsync<T>(string address);
        Task<T> PostAsync<T>(string address, object dto);
        Task<T> PostAsync<T>(string address);
    }

    public class JsonRestClient : IRestClient
    {
        readonly HttpClient client = new HttpClient();
        readonly IJsonSerializer serializer;

        public JsonRestClient(IJsonSerializer serializer) { this.serializer = serializer; }

        public void AddHeader(string key, string value) => client.DefaultRequestHeaders.Add(key, value);

        public void RemoveHeader(string key) => client.DefaultRequestHeaders.Remove(key);

        public async Task<T> GetAsync<T>(string address) => await Read<T>(await client.GetAsync(address));

        public async Task<T> PostAsync<T>(string address, object dto) =>
            await Read<T>(await client.PostAsync(address, new StringContent(serializer.Serialize(dto), Encoding.UTF8, "application/json")));

        public async Task<T> PostAsync<T>(string address) =>
            await Read<T>(await client.PostAsync(address, new StringContent("")));

        async Task<T> Read<T>(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            return serializer.Deserialize<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
