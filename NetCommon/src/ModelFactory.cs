using Newtonsoft.Json;
namespace Net.Common
{
    public class ModelFactory
    {
        /// <summary>
        /// Any type can be requested, not only a BaseModel; malformed JSON throws from Json.NET.
        /// </summary>
        public static T Create<T>(string jsonModel)
        {
            return JsonConvert.DeserializeObject<T>(jsonModel);
        }
    }
}
