/*
 * Holds a type reference made of a type name, an assembly name and a Uri. Equality and hashing use
 * only the type and assembly names.
 */
using System;

namespace Elderen.Reflection
{
    public class SilverlightTypeReferenceHolder : ISilverlightTypeReference
    {

        private string _name;
        private string _assemblyName;
        private Uri _uri;

        #region ISilverlightTypeReference Members

        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        public string Type
        {
            get { return _name; }
            set { _name = value; }
        }

        public Uri Uri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Works against any ISilverlightTypeReference, and the Uri is never compared.
            if (obj is ISilverlightTypeReference)
            {
                ISilverlightTypeReference other = (ISilverlightTypeReference)obj;
                return _name == other.Type && _assemblyName == other.AssemblyName;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Null names count as zero, so this stays consistent with Equals.
            return (_name == null ? 0 : _name.GetHashCode()) ^ (_assemblyName == null ? 0 : _assemblyName.GetHashCode());
        }


        public SilverlightTypeReferenceHolder()
        {
        }

        public SilverlightTypeReferenceHolder(Type silverlightType)
        {
            var names = silverlightType.Assembly.FullName.Split(new char[] { ',' });
            // If the simple name is empty, both AssemblyName and Type stay null.
            if (!string.IsNullOrEmpty(names[0]))
            {
                AssemblyName = names[0];
                Type = silverlightType.FullName;
            }
        }
    }
}
