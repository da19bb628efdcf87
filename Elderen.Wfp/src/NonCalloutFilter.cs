/*
 * Abstract base for filters built from an ActionFlags value, which its one constructor passes
 * unchanged to Filter.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Elderen.Wfp.Win32;
using uint32 = System.UInt32;

namespace Elderen.Wfp
{
    public abstract class NonCalloutFilter : Filter
    {
        protected NonCalloutFilter(ActionFlags actionType) :base(actionType)
        {
            
        }


    }
}
