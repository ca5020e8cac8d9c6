using Newtonsoft.Json;
namespace Net.Common
{
    public class ModelFactory
    {
        /// <summary>
        /// The type parameter hides the BaseModel class, so any type can be requested; malformed
        /// JSON throws from Json.NET.
        /// </summary>
        public static BaseModel Create<BaseModel>(string jsonModel)
        {
		    BaseModel brv = JsonConvert.DeserializeObject<BaseModel>(jsonModel);
		    return  brv;
        }
    }
}
