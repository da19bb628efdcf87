/*
 * Application compatibility action that holds on/off switches for a set of process mitigations,
 * along with ASR and EAF module lists, ASR zone numbers and a heap pages string. All of it
 * serializes through the data contract. For the legacy client, the base output is written first
 * and then one mitigations element follows. Inside that element, each switch becomes a child
 * element holding "True" or "False". The ASR lists and the EAF module list are added only when
 * their switch is on, and HeapPages is always the last child.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Collections.Generic;


namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    /// <summary>
    /// The fixed GUID gives this contract type a stable identity that does not depend on its class
    /// name.
    /// </summary>
    [Guid( "a77bdfe2-7ce4-4d62-a86a-1e8a92d6336f" )]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    public class EnhancedMitigationContract : ApplicationCompatibilityContract
    {
        /// <summary>
        /// Every switch defaults to false, so a new contract writes all switches as False and
        /// leaves out the ASR and EAF+ lists.
        /// </summary>
        private bool _enableDep;
        [DataMember]
        public bool EnableDep
        {
            get { return _enableDep; }
            set { _enableDep = value; NotifyPropertyChanged( "EnableDep" ); }
        }

        private bool _enableAsr;
        [DataMember]
        public bool EnableAsr
        {
            get { return _enableAsr; }
            set { _enableAsr = value; NotifyPropertyChanged( "EnableAsr" ); }
        }

        private bool _enableBottomUpAslr;
        [DataMember]
        public bool EnableBottomUpAslr
        {
            get { return _enableBottomUpAslr; }
            set { _enableBottomUpAslr = value; NotifyPropertyChanged( "EnableBottomUpAslr" ); }
        }

        private bool _enableCaller; 
        [DataMember]
        public bool EnableCaller
        {
            get { return _enableCaller; }
            set { _enableCaller = value; NotifyPropertyChanged( "EnableCaller" ); }
        }

        private bool _enableEaf;
        [DataMember]
        public bool EnableEaf
        {
            get { return _enableEaf; }
            set { _enableEaf = value; NotifyPropertyChanged( "EnableEaf" ); }
        }

        private bool _enableEafPlus;
        [DataMember]
        public bool EnableEafPlus
        {
            get { return _enableEafPlus; }
            set { _enableEafPlus = value; NotifyPropertyChanged( "EnableEafPlus" ); }
        }

        private bool _enableHeapSpray;
        [DataMember]
        public bool EnableHeapSpray
        {
            get { return _enableHeapSpray; }
            set { _enableHeapSpray = value; NotifyPropertyChanged( "EnableHeapSpray" ); }
        }

        private bool _enableLoadLib;
        [DataMember]
        public bool EnableLoadLib
        {
            get { return _enableLoadLib; }
            set { _enableLoadLib = value; NotifyPropertyChanged( "EnableLoadLib" ); }
        }

        private bool _enableMandatoryAslr;
        [DataMember]
        public bool EnableMandatoryAslr
        {
            get { return _enableMandatoryAslr; }
            set { _enableMandatoryAslr = value; NotifyPropertyChanged( "EnableMandatoryAslr" ); }
        }

        private bool _enableMemProt;
        [DataMember]
        public bool EnableMemProt
        {
            get { return _enableMemProt; }
            set { _enableMemProt = value; NotifyPropertyChanged( "EnableMemProt" ); }
        }

        private bool _enableNullPage;
        [DataMember]
        public bool EnableNullPage
        {
            get { return _enableNullPage; }
            set { _enableNullPage = value; NotifyPropertyChanged( "EnableNullPage" ); }
        }

        private bool _enableSehop;
        [DataMember]
        public bool EnableSehop
        {
            get { return _enableSehop; }
            set { _enableSehop = value; NotifyPropertyChanged( "EnableSehop" ); }
        }

        private bool _enableSimExecFlow;
        [DataMember]
        public bool EnableSimExecFlow
        {
            get { return _enableSimExecFlow; }
            set { _enableSimExecFlow = value; NotifyPropertyChanged( "EnableSimExecFlow" ); }
        }

        private bool _enableStackPivot;
        [DataMember]
        public bool EnableStackPivot
        {
            get { return _enableStackPivot; }
            set { _enableStackPivot = value; NotifyPropertyChanged( "EnableStackPivot" ); }
        }

        /// <summary>
        /// Module lists may be null; the legacy writer treats null as an empty list rather than
        /// throwing.
        /// </summary>
        private List<string> _eafModules;
        [DataMember]
        public List<string> EafModules
        {
            get { return _eafModules; }
            set { _eafModules = value; NotifyPropertyChanged( "EafModules" ); }
        }

        private List<string> _asrModules;
        [DataMember]
        public List<string> AsrModules
        {
            get { return _asrModules; }
            set { _asrModules = value; NotifyPropertyChanged( "AsrModules" ); }
        }

        /// <summary>
        /// Zone numbers are written as their decimal text, and this class does no range check on
        /// them.
        /// </summary>
        private List<int> _asrZones;
        [DataMember]
        public List<int> AsrZones
        {
            get { return _asrZones; }
            set { _asrZones = value; NotifyPropertyChanged( "AsrZones" ); }
        }

        /// <summary>
        /// Kept as a string and written as given; this class does no parsing or validation of it.
        /// </summary>
        private string _heapPages;
        [DataMember]
        public string HeapPages
        {
            get { return _heapPages; }
            set { _heapPages = value; NotifyPropertyChanged( "HeapPages" ); }
        }

        /// <summary>
        /// Base output comes first, so the mitigations element follows whatever
        /// ApplicationCompatibilityContract writes at this level.
        /// </summary>
        protected override void OnGetLegacyClientXml( XmlTextWriter xmlWriter )
        {
            base.OnGetLegacyClientXml( xmlWriter );

            xmlWriter.WriteStartElement( "mitigations" );

            // add data elements to build mitigations

            xmlWriter.WriteElementString( "EnableAsr", _enableAsr.ToString() );
            // Each switch is written with bool.ToString, so the element text is "True" or "False",
            // for example <EnableDep>True</EnableDep>.
            xmlWriter.WriteElementString( "EnableBottomUpAslr", _enableBottomUpAslr.ToString() );
            xmlWriter.WriteElementString( "EnableCaller", _enableCaller.ToString() );
            xmlWriter.WriteElementString( "EnableDep", _enableDep.ToString() );
            xmlWriter.WriteElementString( "EnableEaf", _enableEaf.ToString() );
            xmlWriter.WriteElementString( "EnableEafPlus", _enableEafPlus.ToString() );
            xmlWriter.WriteElementString( "EnableHeapSpray", _enableHeapSpray.ToString() );
            xmlWriter.WriteElementString( "EnableLoadLib", _enableLoadLib.ToString() );
            xmlWriter.WriteElementString( "EnableMandatoryAslr", _enableMandatoryAslr.ToString() );
            xmlWriter.WriteElementString( "EnableMemProt", _enableMemProt.ToString() );
            xmlWriter.WriteElementString( "EnableNullPage", _enableNullPage.ToString() );
            xmlWriter.WriteElementString( "EenableSehop", _enableSehop.ToString() );
            xmlWriter.WriteElementString( "EnableSimExecFlow", _enableSimExecFlow.ToString() );
            xmlWriter.WriteElementString( "EnableStackPivot", _enableStackPivot.ToString() );
            // Module and zone lists are written only when ASR is on. A null list is treated
            // like an empty one.
            if ( _enableAsr )
            {
                // Both strings start as null, so the first item is taken as it is and each later
                // item is prefixed with a semicolon. This means there is never a leading
                // separator.
                string sAsrModList = null;
                string sAsrZoneList = null;
                foreach ( string mod in _asrModules ?? new List<string>() )
                {
                    // For modules ["a.dll", "b.dll"], this yields "a.dll" and then "a.dll;b.dll".
                    sAsrModList = ( ( sAsrModList == null ) ? mod : sAsrModList + ";" + mod );
                }
                // With no modules, the string stays null and the writer emits an empty AsrModules
                // element.
                xmlWriter.WriteElementString( "AsrModules", sAsrModList );
                foreach ( int zone in _asrZones ?? new List<int>() )
                {
                    // Zones [1, 3] become "1" and then "1;3"; duplicates are kept in the order
                    // they appear.
                    sAsrZoneList = ( ( sAsrZoneList == null ) ? zone.ToString() : sAsrZoneList + ";" + zone.ToString() );
                }
                // An empty or null zone list still writes an AsrZones element, just with no text.
                xmlWriter.WriteElementString( "AsrZones", sAsrZoneList );
            }
            // EafModules is written only when EAF+ is enabled. A null list is treated like an
            // empty one.
            if ( _enableEafPlus )
            {
                // Built the same way as the ASR module list, with semicolons between entries and
                // no trailing separator.
                string sEafModList = null;
                foreach ( string mod in _eafModules ?? new List<string>() )
                {
                    sEafModList = ( ( sEafModList == null ) ? mod : sEafModList + ";" + mod );
                }
                // Written only when EAF+ is on, so turning on EnableEaf alone leaves EafModules
                // out of the legacy XML even if the list has entries.
                xmlWriter.WriteElementString( "EafModules", sEafModList );
            }
            // Written whether or not any switch is on; a null HeapPages gives an empty element.
            xmlWriter.WriteElementString( "HeapPages", _heapPages );

            // Closes mitigations, matching the start element opened after the base call.
            xmlWriter.WriteEndElement();
        }

    }
}
