/*
 * Action contract that carries a single string, Right, through data contract serialization; its
 * setter stores the value and then calls NotifyPropertyChanged with the property name.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid("1552aae3-9300-43d7-8780-ada29df6bf4d")]
    public class AuthorizationDBRightContract : ApplicationActionContract
    {
        private string _right;
        [DataMember]
        public string Right
        { 
            get { return _right; }
            set { _right = value; NotifyPropertyChanged("Right"); }
        }
    }
}
