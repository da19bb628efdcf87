/*
 * Managed IPropertyBag backed by a dictionary that returns HRESULT codes instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Agent.FileInventory.Interop
{
    class PropertyBag : IPropertyBag
    {
        public Dictionary<String, Object> Properties { get; } = new Dictionary<string, object>();

        public int Read(String pszPropName, ref object pVar, IntPtr pErrorLog)
        {
            if (!Properties.TryGetValue(pszPropName, out pVar))
            {
                // An unknown name returns E_INVALIDARG and leaves pVar null.
                return unchecked((int)0x80070057);
            }
            return 0;
        }

        public int Write(string pszPropName, ref object pVar)
        {
            // Write adds or overwrites, so a repeated name keeps the last value and still returns
            // 0.
            Properties[pszPropName] = pVar;
            return 0;
        }
    }
}
