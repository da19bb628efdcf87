/*
 * Tracks nested logical operations, each writing a Start event when created and a Stop event
 * carrying its accumulated Properties when disposed. A new context takes the current context from
 * GetCurrentContext as its parent. A child reports the root's ActivityId and tracked status,
 * shares the parent's profiler and, unless given one, uses the parent's cancellation token.
 * Activity state is pushed into TrackedActivityContext on activity creation; Dispose clears it for
 * a root or restores the parent's values for a child.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Elderen.Diagnostics
{
    public class OperationContext : Elderen.Context.ContextBase<OperationContext>
    {
        private OperationContext _parentContext;
        private Guid? _activityId;
        private string _category;
        /// <summary>
        /// Only meaningful on a root; children read their parent's IsTrackedActivity instead. Null
        /// counts as not tracked.
        /// </summary>
        private bool? _isTrackedActivity;
        #region IProfiler Things
        private readonly System.Threading.CancellationToken _cancel;

        internal IProfiler Profiler { get; private set; }
        private IDisposable _profilerStep;
        #endregion


        public bool IsTrackedActivity
        {
            get
            {
                if (_parentContext != null)
                {
                    // child always inherits parent's status
                    return _parentContext.IsTrackedActivity;
                }
                return _isTrackedActivity.HasValue && _isTrackedActivity.Value;
            }
        }

        public System.Threading.CancellationToken Cancel
        {
            get
            {
                return _cancel;
            }
        }

        public string Category { get { return _category; } private set { _category = value; } }

        public string OperationName { get; private set; }

        /// <summary>
        /// A child always returns the root's value, since each level delegates upward. The setter
        /// ignores values on a child, so only a root's _activityId is ever set.
        /// </summary>
        public Guid? ActivityId {
            get {
                if (_parentContext != null)
                {
                    return _parentContext.ActivityId;
                }
                return _activityId;
            }
            private set
            {
                // only allow parent root context to have an activity
                if (_parentContext == null)
                {
                    _activityId = value;
                }
            }
        }

        /// <summary>
        /// For a direct child of the root this equals the child's own ActivityId, because both
        /// resolve to the root's _activityId; on a root it is always null.
        /// </summary>
        public Guid? ParentActivityId
        {
            get
            {
                if (_parentContext != null)
                {
                    return _parentContext.ActivityId;
                }
                return null;
            }
        }

        public Guid OperationId { get; private set; }

        public Guid? ParentOperationId
        {
            get
            {
                if (_parentContext != null)
                {
                    return _parentContext.OperationId;
                }
                return null;
            }
        }

        public Dictionary<string, object> Properties { get; private set; }

        #region Constructors and Destructors

        /// <summary>
        /// Used only by CreateActivityContext. It chains with writeEvent false so the Start event
        /// is written only after ActivityId and tracked status are set, letting
        /// AppendStartProprties include them. With a parent, the activityId and isTrackedActivity
        /// arguments are dropped and the parent's tracked status is copied.
        /// </summary>
        private OperationContext(OperationContext parentContext, string operationName, Dictionary<string, object> startProperties, Guid activityId, bool? isTrackedActivity, CancellationToken? cancel = null)
            : this(parentContext, operationName, startProperties, false, cancel)
        {
            if (parentContext == null)
            {
                // non-nested context
                this.ActivityId = activityId;
                _isTrackedActivity = isTrackedActivity;
            }
            else
            {
                // nested context
                _isTrackedActivity = parentContext.IsTrackedActivity;
            }
            _cancel = cancel.HasValue ? cancel.Value : System.Threading.CancellationToken.None;
            // Passes the fields, not the properties, so a child hands null for its own activity
            // and the root's activity as the parent activity.
            Zendedex.Diagnostics.TrackedActivityContext.SetContext(_isTrackedActivity, _activityId, this.ParentActivityId);

            if (startProperties == null)
            {
                startProperties = new Dictionary<string, object>();
            }
            AppendStartProprties(startProperties);
            Logger.Write(System.Diagnostics.TraceEventType.Start, OperationName, this.Category, null, null, OperationName, startProperties);
        }

        /// <summary>
        /// Cancellation resolves in order: the explicit token, then the parent's, then
        /// CancellationToken.None. A null operationName throws; an empty one is accepted.
        /// </summary>
        private OperationContext(OperationContext parentContext, string operationName, Dictionary<string, object> startProperties, bool writeEvent = true, CancellationToken? cancel = null)
        {
            if (operationName == null)
            {
                throw new ArgumentException("An operationName must be specified.");
            }

            _parentContext = parentContext;
            OperationName = operationName;
            OperationId = Guid.NewGuid();
            Properties = new Dictionary<string, object>();
            // startProperties is written in place, so a caller-supplied dictionary comes back with
            // the Context.* keys added.
            if (startProperties == null)
            {
                startProperties = new Dictionary<string, object>();
            }
            if (writeEvent)
            {
                AppendStartProprties(startProperties);
                Logger.Write(System.Diagnostics.TraceEventType.Start, this.OperationName, this.Category, null, null, this.OperationName, startProperties);
            }

            if (_parentContext != null)
            {
                // A child shares its parent's profiler instance and opens a step named after its
                // operation; Dispose closes that step.
                Profiler = _parentContext.Profiler;
                if (Profiler != null)
                {
                    _profilerStep = Profiler.Step(OperationName);
                }
                if (!cancel.HasValue)
                {
                    cancel = _parentContext.Cancel;
                }
            }
            if (!cancel.HasValue)
            {
                cancel = System.Threading.CancellationToken.None;
            }
            _cancel = cancel.Value;
        }

        /// <summary>
        /// Always adds Context.OperationName, Context.Depth and Context.OperationId. The activity
        /// keys are added only when an ActivityId resolves, and Context.ParentOperationId only for
        /// a child. Existing keys with these names are overwritten.
        /// </summary>
        void AppendStartProprties(IDictionary<string, object> startProperties)
        {
            startProperties["Context.OperationName"] = OperationName;
            startProperties["Context.Depth"] = this.Depth;

            if (ActivityId != null)
            {
                startProperties["Context.ActivityId"] = ActivityId;
                startProperties["Context.IsTrackedActivity"] = IsTrackedActivity;
                
            }
            startProperties["Context.OperationId"] = OperationId;
            if (ParentOperationId.HasValue)
            {
                startProperties["Context.ParentOperationId"] = ParentOperationId;
            }
        }

        /// <summary>
        /// Activity state and profiling are settled before the Stop event so that Profile.Timing is
        /// included, and base.Dispose runs last.
        /// </summary>
        public override void Dispose()
        {
            object profileResults = null;
            if (_parentContext == null)
            {
                // run through this check for in case someone disposes of the context before the activity is created to cancel it
                Zendedex.Diagnostics.TrackedActivityContext.SetContext(null, null, null);
                if (Profiler != null)
                {
                    profileResults = Profiler.Stop();
                    Profiler.Dispose();
                    Profiler = null;
                }
            }
            else
            {
                // Restores the parent's raw fields, the same values the parent passed when it was
                // created.
                Zendedex.Diagnostics.TrackedActivityContext.SetContext(_parentContext._isTrackedActivity, _parentContext._activityId, _parentContext.ParentActivityId);
                if (_profilerStep != null)
                {
                    // Drops the shared profiler reference without disposing it; only the root
                    // disposes the profiler.
                    profileResults = Profiler.Stop();
                    _profilerStep.Dispose();
                    _profilerStep = null;
                    Profiler = null;
                }
            }

            if (profileResults != null)
            {
                Properties["Profile.Timing"] = profileResults;
            }
            // Set after caller properties, so these keys replace any value a caller added under
            // the same name.
            Properties["Context.Depth"] = this.Depth;

            Logger.Write(System.Diagnostics.TraceEventType.Stop, this.OperationName, this.Category, null, null, this.OperationName, Properties);
            base.Dispose();
        }
        /// <summary>
        /// Add properties to Stop event
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public OperationContext AddProperty(string name, object value)
        {
            Properties[name] = value;
            return this;
        }

        /// <summary>
        /// Add each property from a dictionary to Stop event
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public OperationContext AddProperties(Dictionary<string, object> results)
        {
            // A later value replaces an earlier one for the same key; a null dictionary throws
            // NullReferenceException.
            foreach (var key in results.Keys)
            {
                Properties[key] = results[key];
            }
            return this;
        }

        /// <summary>
        /// Create a new context, nested if one is already present (it will be disposed of when this one is)
        /// </summary>
        /// <param name="operationName"></param>
        /// <param name="startProperties"></param>
        /// <returns></returns>
        public static OperationContext CreateContext(string operationName,
            Dictionary<string, object> startProperties = null)
        {
            return new OperationContext(GetCurrentContext(), operationName, startProperties, true);
        }

        static public OperationContext CreateActivityContext(string operationName,
            Guid activityId,
            Dictionary<string, object> startProperties = null,
            bool? trackedActivity = null,
            CancellationToken? cancel = null
            )
        {
            // An existing context only produces a warning. The new context is still nested under
            // it, so the activityId argument is ignored and the current ActivityId and tracked
            // status are inherited.
            var c = GetCurrentContext();
            if (c != null)
            {
                if (c.ActivityId != activityId)
                {
                    Logger.Warning("CreateActivityContext Activity context for Activity {0} called with current OperationContext set to {1}", activityId, c.ActivityId);
                }
                else
                {
                    Logger.Warning("CreateActivityContext Activity context for Activity {0} called with current nested OperationContext", activityId);
                }
            }
            var currentContext = GetCurrentContext();
            return new OperationContext(currentContext, operationName, startProperties, activityId, trackedActivity, cancel);
        }
        static public void DestroyActivityContext(Guid activityId)
        {
            var c = GetCurrentContext();
            if (c == null)
            {
                Logger.Error("Destroy Activity context for Activity {0} called without current OperationContext", activityId);
                return;
            }

            // A child's ActivityId returns the root's, so a match also occurs when the current
            // context is nested, and then only that nested context is disposed.
            if (c.ActivityId != activityId)
            {
                Logger.Error("Destroy Activity context for Activity {0} called with current OperationContext set to {1}", activityId, c.ActivityId);
                return;
            }

            c.Dispose();
        }

        [Obsolete("use overload without subOperation")]
        public static OperationContext CreateContext(string operationName,
            string subOperation,
            Dictionary<string, object> startProperties = null)
        {
            if (!String.IsNullOrEmpty(subOperation))
            {
                // For example, "Sync" and "Fetch" become "Sync:Fetch"; a null or empty
                // subOperation leaves the name unchanged.
                operationName = operationName + ":" + subOperation;
            }
            return new OperationContext(GetCurrentContext(), operationName, startProperties, true);
        }

        private static void AssertNoCurrentActivity()
        {
            var context = GetCurrentContext();
            if (context != null)
            {
                if (context.ActivityId != null)
                {
                    throw new InvalidOperationException("Existing OperationContext with ActivityId when trying to create an ActivityLogContext");
                }
            }
        }

        #endregion

        public static OperationContext Current
        {
            get
            {
                return GetCurrentContext();
            }
        }


    }
}
