/*
 * Specialises ApplicationFilterBaseContract as a file filter that is usable through
 * IFileFilterContract and IComClientItemContract.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Elderen.Security.Cryptography.XmlSigning;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ClientItems/")]
    [System.Runtime.InteropServices.Guid("d33a8a50-c034-459f-9ed8-63f9aff6e674")]
    [System.Serializable]
    public class FileFilterBaseContract : ApplicationFilterBaseContract, IFileFilterContract, IComClientItemContract
    {
        /// <summary>
        /// Overrides the base class's node name with fileFilter, which names this item's element in
        /// the legacy client format.
        /// </summary>
        protected override string LegacyClientItemNodeName
        {
            get { return "fileFilter"; }
        }
    }
}
