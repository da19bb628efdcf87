/*
 * Flag test contract that adds a comparison value and an equality flag to the inherited test
 * value. ToXml writes all three as attributes of a single element.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.FlagEnum
{
    [Serializable]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FlagEnum/")]
    public class FlagTest : FlagEnumTest
	{
		private long _compareValue;
		private bool _compareEquals;

        [DataMember]
        public bool CompareEquals
		{
			get { return _compareEquals; }
			set
			{
				_compareEquals = value;
				NotifyPropertyChanged("CompareEquals");
			}

		}

        [DataMember]
        public long CompareValue
		{
			get { return _compareValue; }
			set
			{
				_compareValue = value;
				NotifyPropertyChanged("CompareValue");
			}

		}

		public FlagTest()
			:
			base()
		{

		}

		/// <summary>
		/// Example: TestValue 6, CompareValue 2, CompareEquals true and nodeName "flag" give
		/// &lt;flag test="6" compare="2" equals="True" /&gt;. bool.ToString yields the capitalized
		/// True or False.
		/// </summary>
		public void ToXml(XmlTextWriter xmlBuilder, String nodeName)
		{
			xmlBuilder.WriteStartElement(nodeName);
			xmlBuilder.WriteAttributeString("test", TestValue.ToString());
			xmlBuilder.WriteAttributeString("compare", _compareValue.ToString());
			xmlBuilder.WriteAttributeString("equals", _compareEquals.ToString());
			xmlBuilder.WriteEndElement();
		}
	}
}
