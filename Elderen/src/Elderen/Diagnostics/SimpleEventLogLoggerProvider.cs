using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Elderen.Diagnostics
{
    /// <summary>
    /// Logger to forward to Event Viewer using just EventLog
    /// </summary>
    public class SimpleEventLogLoggerProvider : ILoggerProvider
    {
        readonly string _logName; // log name to write to
        readonly string _sourceName;
        readonly Func<string, LogLevel, bool> _filter;

        public SimpleEventLogLoggerProvider(string logName, string sourceName, Func<string, LogLevel, bool> filter = null)
        {
            _logName = logName;
            _sourceName = sourceName;
            // Unlike the ETW provider, no registry severity is read; every level is logged unless
            // a filter is given.
            _filter = filter ?? ((category, level) => true); // Default filter: log everything
        }

        // called our code wants a logger
        public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName)
        {
            return new SimpleEventLogLogger(categoryName, _logName, _sourceName, _filter);
        }

        #region IDisposable Support
        public void Dispose()
        {
            // No resources to dispose
        }
        #endregion
    }

    /// <summary>
    /// Simple ILogger implementation that writes to Windows Event Log using EventLog.WriteEntry.
    /// No custom stack trace.
    /// </summary>
    internal class SimpleEventLogLogger : Microsoft.Extensions.Logging.ILogger
    {
        private readonly string _categoryName;
        private readonly string _logName;
        private readonly string _sourceName;
        private readonly Func<string, LogLevel, bool> _filter;

        public SimpleEventLogLogger(string categoryName, string logName, string sourceName, Func<string, LogLevel, bool> filter)
        {
            _categoryName = categoryName;
            _logName = logName;
            _sourceName = sourceName;
            _filter = filter;
        }

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel)
        {
            return _filter(_categoryName, logLevel);
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;

            if (formatter == null)
                return;

            string message = formatter(state, exception);
            if (string.IsNullOrEmpty(message))
                return;

            EventLogEntryType entryType = GetEventLogEntryType(logLevel);

            try
            {
                // Ensure event source exists
                if (!EventLog.SourceExists(_sourceName))
                {
                    EventLog.CreateEventSource(_sourceName, _logName);
                }

                // Write to Event Log
                EventLog.WriteEntry(_sourceName, message, entryType, eventId.Id);
            }
            catch (Exception)
            {
                // Swallow exceptions in logger
            }
        }

        private static EventLogEntryType GetEventLogEntryType(LogLevel logLevel)
        {
            switch (logLevel)
            {
                // The Event Log has no critical type, so Critical and Error share Error; Debug and
                // Trace fall to Information.
                case LogLevel.Critical:
                case LogLevel.Error:
                    return EventLogEntryType.Error;
                case LogLevel.Warning:
                    return EventLogEntryType.Warning;
                default:
                    return EventLogEntryType.Information;
            }
        }
    }

    /// <summary>
    /// Extension method to add Simple Event Log logging to the ILoggingBuilder
    /// </summary>
    public static class SimpleEventLogLoggerExtensions
    {
        /// <summary>
        /// Register the Simple Event Log logger provider with dependency injection.
        /// Uses EventLog.WriteEntry directly without custom stack trace support.
        /// </summary>
        public static Microsoft.Extensions.Logging.ILoggingBuilder AddSimpleEventLog(
            this ILoggingBuilder builder,
            string logName,
            string sourceName,
            Func<string, LogLevel, bool> filter = null)
        {
            // As with the ETW provider, a repeated registration of this provider type is ignored,
            // so the first log and source names are the ones used.
            Microsoft.Extensions.DependencyInjection.Extensions.ServiceCollectionDescriptorExtensions.TryAddEnumerable(
                builder.Services,
                Microsoft.Extensions.DependencyInjection.ServiceDescriptor.Singleton<ILoggerProvider>(new SimpleEventLogLoggerProvider(logName, sourceName, filter)));
            return builder;
        }
    }
}
