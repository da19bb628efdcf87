/*
 * Collects WMI instances for a list of namespace:class names and reports them. ProcessRecord calls
 * ProcessWmiClass for each class, which uses GetManagementObjects to enumerate instances on the
 * local machine and copies each property into a WmiInstance. Each class result is written to the
 * pipeline as XML and added to one WmiInstancesEvent, which is sent once after the loop. A class
 * that fails is logged and left out without stopping the others.
 */
namespace Elderen.Agent.Automation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.Management.Automation;
    using System.Xml.Linq;

    using Elderen.Agent.Management;
    using Elderen.Data.Contracts.Agent.Constants;
    using Elderen.Data.Contracts.Agent.Events;
    using Elderen.Data.Contracts.Agent.Wmi;
    using Elderen.Diagnostics;
    using Elderen.Extensions;

    [Cmdlet(VerbsLifecycle.Invoke, "WmiInventory", DefaultParameterSetName = "Default")]
    public class InvokeWmiInventoryCmdlet : BaseElderenAgentPSCmdlet
    {
        private string[] _wmiClasses;
        private int? _priority;
        private Guid? _targetId;

        [Parameter(ParameterSetName = "Default", Position = 0, Mandatory = true)]
        public string[] WmiClasses
        {
            get { return _wmiClasses; }
            set { _wmiClasses = value; }
        }

        /// <summary>
        /// Target the wmi instances are reported against
        /// </summary>
        [Parameter(ParameterSetName = "Default", Position = 1, Mandatory = false)]
        public Guid? TargetId
        {
            get { return _targetId; }
            set { _targetId = value; }
        }

        [Parameter(ParameterSetName = "Default", Position = 2, Mandatory = false)]
        public int? Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        protected override void ProcessRecord()
        {
            // TargetId falls back to DataLoading.WmiDefaultId; PolicyId prefers GetInternalItemId,
            // then the target id, then the same default.
            var instances = new WmiInstancesEvent
            {
                AgentId = Management.CoreManagementAgent.GetAmsAgentId(),
                TargetId = _targetId.HasValue ? _targetId.Value : DataLoading.WmiDefaultId,
                PolicyId = GetInternalItemId() ?? (_targetId ?? DataLoading.WmiDefaultId)
            };

            foreach (var wmiClass in WmiClasses)
            {
                try
                {
                    var theWmi = ProcessWmiClass(wmiClass);

                    // The same WmiInstances object goes into the event and, serialized through
                    // data contracts and parsed to XML, onto the pipeline.
                    instances.Instances.Add(theWmi);

                    // write this out to the pipeline
                    WriteObject(XElement.Parse(theWmi.DataContractSerialize()));
                }
                catch (Exception onx)
                {
                    Logger.Exception(onx, "Failed to build wmi inventory for class {0}", wmiClass);
                }
            }

            // send the event to AMS
            CoreManagementAgent.SendEvent(instances);
        }

        /// <summary>
        /// Expects exactly one colon: "root\cimv2:Win32_BIOS" splits into the namespace root\cimv2
        /// and the class Win32_BIOS, which gives the local-machine scope \\.\root\cimv2. Input with
        /// no colon or with several colons throws ArgumentException.
        /// </summary>
        public static WmiInstances ProcessWmiClass(string wmiClass)
        {
            var bits = wmiClass.Split(new[] { ':' });
            if (bits.Length != 2)
            {
                throw new ArgumentException(string.Format("WMI class {0} is invalid", wmiClass),
                    nameof(wmiClass));
            }

            var className = bits[1];
            var nameSpace = bits[0];

            var theScope = new ManagementScope(string.Format(@"\\.\" + nameSpace));

            var instances = new WmiInstances()
            {
                ClassPath = wmiClass,
                Instances = new System.Collections.ObjectModel.ObservableCollection<WmiInstance>()
            };

            // Each management object becomes one WmiInstance holding one WmiValue per recorded
            // property, in the order WMI returns the properties.
            foreach (var mo in GetManagementObjects(theScope, className))
            {
                var theWmi = new WmiInstance();

                foreach (var props in mo.Properties)
                {
                    // The property type decides what is stored. DMTF date strings become DateTime,
                    // with null stored when the value is null or cannot be parsed. References are
                    // skipped, and all other values are stored as returned.
                    switch (props.Type)
                    {
                        case CimType.DateTime:
                            if (props.Value != null)
                            {
                                try
                                {
                                    var date = ManagementDateTimeConverter.ToDateTime((string)props.Value);
                                    theWmi.Values.Add(new WmiValue(props.Name, date));
                                }
                                catch (Exception)
                                {
                                    theWmi.Values.Add(new WmiValue(props.Name, null));
                                }
                            }
                            else
                            {
                                theWmi.Values.Add(new WmiValue(props.Name, null));
                            }

                            break;
                        case CimType.Reference:
                            // We don't record these due to potential circular references
                            break;
                        default:
                            theWmi.Values.Add(new WmiValue(props.Name, props.Value));
                            break;
                    }
                }

                instances.Instances.Add(theWmi);
            }

            return instances;
        }

        public static IEnumerable<ManagementBaseObject> GetManagementObjects(ManagementScope scope, string managementClass, bool deep = true)
        {
            // Deep enumeration, the default, also returns instances of classes derived from the
            // named class; with deep false only direct instances are returned.
            var theClass = new ManagementClass(scope, new ManagementPath(managementClass),
                new ObjectGetOptions());
            var enumerationOptions = new EnumerationOptions();

            if (deep)
            {
                enumerationOptions.EnumerateDeep = true;
            }

            return theClass.GetInstances(enumerationOptions).Cast<ManagementBaseObject>();
        }
    }
}
