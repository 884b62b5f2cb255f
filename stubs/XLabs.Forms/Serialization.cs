// Stand-in of the XLabs serializers, over Newtonsoft.Json: member names as they are, read
// case-insensitively; the byte form is the JSON text in UTF-8.
using System.Text;
using Newtonsoft.Json;

namespace XLabs.Serialization
{
    public interface IByteSerializer
    {
        byte[] SerializeToBytes<T>(T obj);
        T Deserialize<T>(byte[] data);
    }

    public interface IJsonSerializer : IByteSerializer
    {
        string Serialize<T>(T obj);
        T Deserialize<T>(string data);
    }

    public class JsonSerializer : IJsonSerializer
    {
        public string Serialize<T>(T obj) => JsonConvert.SerializeObject(obj);

        public T Deserialize<T>(string data) => JsonConvert.DeserializeObject<T>(data);

        public byte[] SerializeToBytes<T>(T obj) => Encoding.UTF8.GetBytes(Serialize(obj));

        public T Deserialize<T>(byte[] data) => Deserialize<T>(Encoding.UTF8.GetString(data));
    }
}
