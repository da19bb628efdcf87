/*
 * Test contract that adds an XML writer to FlagEnumTest: ToXml emits one element whose test
 * attribute holds TestValue.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;

namespace Elderen.Data.Contracts.Agent.FlagEnum
{
    [Serializable]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FlagEnum/")]
    public class EnumTest : FlagEnumTest
    {
        public EnumTest()
            :
            base()
        {

        }

        /// <summary>
        /// Example: TestValue 5 with nodeName "enum" gives &lt;enum test="5" /&gt;. ResourceId is
        /// not written.
        /// </summary>
        public void ToXml(XmlTextWriter xmlBuilder, String nodeName)
        {
            xmlBuilder.WriteStartElement(nodeName);
            xmlBuilder.WriteAttributeString("test", TestValue.ToString());
            xmlBuilder.WriteEndElement();
        }
    }
}
