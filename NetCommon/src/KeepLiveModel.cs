/*
 * Carries a name and a timestamp, and through BaseModel its ToString yields both as JSON.
 */
using System;

namespace Net.Common
{
    [Serializable]
    public class KeepLiveModel : BaseModel
    {
        string _strName;
        public string strName
        {
            get { return _strName; }
            set { _strName = value; }
        }
             /// <summary>
             /// DateTime is a value type, so an unset time is DateTime.MinValue, not null.
             /// </summary>
             DateTime _dtTime;
        public DateTime dtTime
        {
            get { return _dtTime; }
            set { _dtTime = value; }
        }
    }
}
