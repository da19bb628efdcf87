/*
 * Routes Microsoft.Extensions.Logging calls into PMAgentEventSource events. EtwLoggerProvider
 * settles two things once, at construction: a level filter (the caller's, or one built from a
 * registry bitmask) and whether the event source came up. Every EtwLogger it creates shares both.
 * EtwLogger.Log checks IsEnabled, formats the message and maps the level to one of the source's
 * five event methods. AddEtwEventLog builds the provider immediately and registers that instance
 * as a singleton ILoggerProvider.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

using System.Diagnostics;
using Microsoft.Win32;
using System.Linq;

namespace Elderen.Diagnostics
{
    /// <summary>
    /// Logger to forward to PMAgentEventSource via EventSource and ETW
    /// </summary>
    public class EtwLoggerProvider : ILoggerProvider
    {
        private readonly Func<string, LogLevel, bool> _filter;
        /// <summary>
        /// False when the event source is null, failed to construct or threw; loggers then report
        /// every level as disabled and drop all messages.
        /// </summary>
        private readonly bool _initialized;

        public EtwLoggerProvider(Func<string, LogLevel, bool> filter = null)
        {
            // The registry is read only here, so a later change to LoggingSeverity affects only
            // providers built afterwards.
            _filter = filter ?? BuildRegistryFilter();
            try
            {
              
                PMAgentEventSource es = Elderen.Diagnostics.PMAgentEventSource.Log;
                if (es == null)
                {
                    // Extremely unusual: EventSource returned null instead of creating one.
                    _initialized = false;
                    return;
                }
                // EventSource records construction errors in ConstructionException rather than
                // throwing, so the failure is reported to the Application event log, and that
                // write is itself guarded so it cannot escape the constructor.
                if (es.ConstructionException != null)
                {
                    string msgForLogging = "PMAgentEventSource construction failed: " + es.ConstructionException?.ToString() ?? "";

                    try
                    {
                        EventLog.WriteEntry("Application", msgForLogging, EventLogEntryType.Error);
                    }
                    catch { }

                    _initialized = false;
                    return;
                }
                _initialized = true;
            }
            catch (Exception)
            {
                // Belt-and-suspenders: catch any unexpected throw from EventSource.Log.
                _initialized = false;
            }
        }

        // called our code wants a logger
        public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName)
        {
            return new EtwLogger(categoryName, _filter, _initialized);
        }

        #region IDisposable Support
        public void Dispose()
        {
            // No resources to dispose - loggers are created on demand and don't maintain state
            // The EventSource is a singleton managed by the .NET runtime
        }

        /// <summary>
        /// Maps each level to one bit of the severity mask: 8 for Debug and Trace, 4 for
        /// Information, 2 for Warning, 1 for Error and Critical; the category is ignored. With
        /// LoggingSeverity 12 (8|4), Debug, Trace and Information pass while Warning, Error and
        /// Critical are dropped. LogLevel.None falls to the default and is never enabled.
        /// </summary>
        private static Func<string, LogLevel, bool> BuildRegistryFilter()
        {
            // Read once; the lambda captures this value.
            uint flags = ReadLoggingSeverity();

            return (string category, LogLevel level) =>
            {
                switch (level)
                {
                    case LogLevel.Debug:
                    case LogLevel.Trace:
                        return (flags & 8u) != 0;
                    case LogLevel.Information:
                        return (flags & 4u) != 0;
                    case LogLevel.Warning:
                        return (flags & 2u) != 0;
                    case LogLevel.Critical:
                    case LogLevel.Error:
                        return (flags & 1u) != 0;
                    default:
                        return false;
                }
            };
        }

        /// <summary>
        /// Returns the LoggingSeverity value converted to uint. A missing key, a missing value or a
        /// failed conversion all yield 7 (bits 1|2|4), which enables every level except Debug and
        /// Trace.
        /// </summary>
        private static uint ReadLoggingSeverity()
        {
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey(@"Software\Elderen\Agent");
                if (key != null)
                {
                    var val = key.GetValue("LoggingSeverity");
                    if (val != null)
                    {
                        return Convert.ToUInt32(val);
                    }
                }
            }
            catch
            {
                // Registry read failure — use defaults
            }
            // Default: error, warning and informational
            return 7u;
        }
        #endregion
    }

    /// <summary>
    /// ILogger implementation that forwards to PMAgentEventSource.
    /// </summary>
    internal class EtwLogger : Microsoft.Extensions.Logging.ILogger
    {
        private readonly string _categoryName;
        private readonly Func<string, LogLevel, bool> _filter;
        private readonly bool _initialized;

        /// <summary>
        /// Resolved once for all loggers and passed as the exe field of each event; empty if the
        /// process name cannot be read.
        /// </summary>
        private static readonly string s_processName = GetProcessName();

        private static string GetProcessName()
        {
            try { return Process.GetCurrentProcess().ProcessName; }
            catch { return ""; }
        }

        public EtwLogger(string categoryName, Func<string, LogLevel, bool> filter, bool initialized)
        {
            _categoryName = categoryName;
            _filter = filter;
            _initialized = initialized;
        }

        /// <summary>
        /// Scopes are not supported; callers receive null.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel)
        {
            if (!_initialized || logLevel == LogLevel.None)
                return false;
            return _filter(_categoryName, logLevel);
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
                return;

            if (formatter == null)
                return;

            // A null or empty message produces no event.
            string message = formatter(state, exception);
            if (string.IsNullOrEmpty(message))
                return;

            try
            {
                // Falls back to a fixed source name when the category is null or empty.
                string source = string.IsNullOrEmpty(_categoryName) ? "Elderen.Agent" : _categoryName;

                switch (logLevel)
                {
                    case LogLevel.Critical:
                        PMAgentEventSource.Log.Critical(message, source, "Agent", s_processName);
                        break;
                    case LogLevel.Error:
                        PMAgentEventSource.Log.Error(message, source, "Agent", s_processName);
                        break;
                    case LogLevel.Warning:
                        PMAgentEventSource.Log.Warning(message, source, "Agent", s_processName);
                        break;
                    case LogLevel.Information:
                        PMAgentEventSource.Log.Informational(message, source, "Agent", s_processName);
                        break;
                    // Reached only by Debug and Trace, since IsEnabled rejects None.
                    default:
                        // Debug and Trace both mapped to Verbose
                        PMAgentEventSource.Log.Verbose(message, source, "Agent", s_processName);
                        break;
                }
            }
            catch (Exception)
            {
                // Swallow exceptions in logger
            }
        }
    }

    /// <summary>
    /// Extension method to add ETW logging to the ILoggingBuilder
    /// </summary>
    public static class EtwLoggerExtensions
    {
        /// <summary>
        /// Register the ETW logger provider with dependency injection.
        /// </summary>
        public static Microsoft.Extensions.Logging.ILoggingBuilder AddEtwEventLog(
            this ILoggingBuilder builder,
            Func<string, LogLevel, bool> filter = null)
        {
            // TryAddEnumerable skips the registration when a provider of the same implementation
            // type is already registered, so calling this twice keeps the first filter. The
            // provider, with its registry read and event source probe, is still constructed on
            // each call.
            Microsoft.Extensions.DependencyInjection.Extensions.ServiceCollectionDescriptorExtensions.TryAddEnumerable(
                builder.Services,
                Microsoft.Extensions.DependencyInjection.ServiceDescriptor.Singleton<ILoggerProvider>(new EtwLoggerProvider(filter)));
            return builder;
        }
    }






}
