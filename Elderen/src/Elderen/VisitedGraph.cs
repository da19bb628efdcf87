/*
 * A dictionary whose indexer returns null for a null key instead of throwing; a missing non-null
 * key still throws.
 */
using System.Collections.Generic;

namespace Elderen
{
    public class VisitedGraph : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                if (key == null) { return null; }
                return base[key];
            }
        }
    }
}
