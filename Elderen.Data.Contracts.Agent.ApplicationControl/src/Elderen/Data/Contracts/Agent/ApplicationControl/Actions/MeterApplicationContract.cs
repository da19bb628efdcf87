/*
 * Action contract with no members of its own. It is identified by its type and GUID, and its
 * AutoRegisterClass attribute carries a display name and an icon file name.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Elderen.Attributes;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid( "69393482-5533-4699-9c77-71fc46e06d3c" )]
    [AutoRegisterClass( DisplayName = "Meter Application Action" , DefaultVisualStateIcon = "icn20ConfigureRept.gif" )]
    public class MeterApplicationContract : ApplicationActionContract
    {
        public MeterApplicationContract()
        {
        }
    }
}
