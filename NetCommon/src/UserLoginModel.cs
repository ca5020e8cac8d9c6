/*
 * Defines two credential models: a login model with name, password and date, and a registration
 * model with name and password only. Both derive from BaseModel, so ToString writes every property
 * into JSON.
 */
using System;

namespace Net.Common
{
    [Serializable]
    public class UserLoginModel : BaseModel
    {
        string _strName;
        public string strName
        {
            get { return _strName; }
            set { _strName = value; }
        }
        string _strPwd;
        public string strPwd
        {
            get { return _strPwd; }
            set { _strPwd = value; }
        }
        /// <summary>
        /// DateTime cannot be null, so an unset date stays DateTime.MinValue.
        /// </summary>
        DateTime _dtDate;
        public DateTime dtDate
        {
            get { return _dtDate; }
            set { _dtDate = value; }
        }
    }

    /// <summary>
    /// Has the same name and password pair as UserLoginModel, but no date.
    /// </summary>
    [Serializable]
    public class ModelUserReg : BaseModel
    {
        string _strName;
        public string strName
        {
            get { return _strName; }
            set { _strName = value; }
        }
        string _strPwd;
        public string strPwd
        {
            get { return _strPwd; }
            set { _strPwd = value; }
        }
    }
}
