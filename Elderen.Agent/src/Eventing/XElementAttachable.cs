using System.Xml.Linq;
using Elderen.ServiceBus.XElementDispatch;

namespace Elderen.Agent.Eventing
{
    ///<summary>
    ///<para>A base class help attach XElements to an in-memory Xml structure using a parent XElement.</para>
    ///<para>Types derived from this can be nested and are able to find a child node using the GetChildElement methods.</para>
    ///<para>Types must override OnAttach if they wish to reference children elements.</para>
    ///</summary>
    public class XElementAttachable : IXElementAttachable
    {
        private XElement _thisEle;
        public XElement Element
        {
            get { return _thisEle; }
            set
            {
                _thisEle = value;
                // Every assignment runs OnAttach, including null, so derived types can re-resolve
                // their cached child references against the new node.
                OnAttach(value);
            }
        }



        #region Overridables

        protected virtual void OnAttach(XElement thisNode)
        {
        }

        #endregion




        #region helpers


        /// <summary>
        /// Resolves the named child once and caches it in t. Later calls return the cached node
        /// even if Element has since changed. Element must be set first, or the lookup throws.
        /// </summary>
        protected XElement GetChildElement(ref XElement t, string name)
        {
            if (t == null)
            {
                var child = _thisEle.Element(name);
                if (child == null)
                {
                    // A missing child is created empty and appended, so reading a section also
                    // builds it in the XML.
                    child = new XElement(name);
                    _thisEle.Add(child);
                }
                t = child;
            }
            return t;
        }
        protected TElement GetChildElement<TElement>(ref TElement t, string name) where TElement : class, IXElementAttachable, new()
        {
            if (t == null)
                t = new TElement();
            // A wrapper passed in without a node is attached to the first child with that name, or
            // to a newly added one.
            if (t.Element == null)
            {
                var child = _thisEle.Element(name);
                if (child == null)
                {
                    child = new XElement(name);
                    _thisEle.Add(child);
                }
                t.Element = child;
            }
            return t;
        }

        #endregion

    }
}
