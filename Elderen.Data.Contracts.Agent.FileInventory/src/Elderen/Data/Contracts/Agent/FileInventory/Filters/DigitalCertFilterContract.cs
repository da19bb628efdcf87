/*
 * Holds a certificate filter made of a subject name and a list of thumbprint strings. Both are
 * data members that raise change notification on assignment, and both are added to the legacy
 * client XML after the base class's output. The constructor sets an empty list, so a new instance
 * can be written without setup.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Elderen.Data.Contracts.Agent.FileInventory.Filters
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/FileInventory/Filters/")]
    [Guid("e3dfd33e-fa0c-44d2-80cc-fa25b6245df1")]
     public class DigitalCertFilterContract : DynamicFileFilterContract
     {
         #region Field(s)

         /// <summary>
         /// Thumbprint list. Each entry becomes one dc element with a sha1 attribute, in list
         /// order. It must not be null when the legacy XML is written, because the loop enumerates
         /// it directly.
         /// </summary>
         private ObservableCollection<string> _digitalCerts;
         private string _subjectName;
         #endregion 

         #region Property(s)

		[DataMember]
		public ObservableCollection<string> DigitalCertThumprints
        {
            get
            {
                return this._digitalCerts;
            }
            set
            {
                this._digitalCerts = value;
                NotifyPropertyChanged("DigitalCertThumprints");
            }
        }
        
		[DataMember]
		public string SubjectName
        {
            get
            {
                return this._subjectName;
            }
            set
            {
                this._subjectName = value;
                NotifyPropertyChanged("SubjectName");
            }
        }

         #endregion 

         #region Constructor(s)

         public DigitalCertFilterContract()
         {
             DigitalCertThumprints = new ObservableCollection<string>();
         }
         #endregion

         protected override string LegacyClientItemNodeName
         {
             get { return "digitalCertFilter"; }
         }

         protected override void OnGetLegacyClientXml(System.Xml.XmlTextWriter xmlWriter)
         {
             base.OnGetLegacyClientXml(xmlWriter);

             // An attribute is only legal before any child content. This line must therefore stay
             // ahead of the dc loop, and it relies on the base call having written no child nodes.
             xmlWriter.WriteAttributeString("subjectName", this._subjectName);
             foreach (string thumprint in this._digitalCerts)
             {
                 xmlWriter.WriteStartElement("dc");
                 xmlWriter.WriteAttributeString("sha1", thumprint);
                 xmlWriter.WriteEndElement();
             }
         }
    }
}
