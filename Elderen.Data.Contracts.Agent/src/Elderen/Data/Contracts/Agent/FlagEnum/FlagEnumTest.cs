/*
 * Serializable base for the flag and enum test contracts. It holds a long test value and a
 * resource id and raises PropertyChanged with the property's name from each setter; derived
 * classes call NotifyPropertyChanged for their own members.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.FlagEnum
{
    [Serializable]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FlagEnum/")]
	public class FlagEnumTest : INotifyPropertyChanged
	{
		private Guid _resourceId;
		private long _testValue;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Skips raising the event when no handler is attached.
		/// </summary>
		protected virtual void NotifyPropertyChanged(String propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        [DataMember]
        public long TestValue
		{
			get { return _testValue; }
			set
			{
				_testValue = value;
				NotifyPropertyChanged("TestValue");
			}

		}

        [DataMember]
        public Guid ResourceId
		{
			get { return _resourceId; }
			set
			{
				_resourceId = value;
				NotifyPropertyChanged("ResourceId");
			}

		}

	}
}
