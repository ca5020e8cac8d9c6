/*
 * Gives every derived model a ToString that returns its Json.NET serialization.
 */
namespace Net.Common
{
    public abstract class BaseModel
    {
        public override string ToString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
