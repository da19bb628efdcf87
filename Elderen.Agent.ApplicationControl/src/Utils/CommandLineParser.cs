using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;

namespace Elderen.Agent.ApplicationControl.Utils
{
    /// <summary>
    /// 1. Command line parsing used to be done by various regular expressions and string cutting which is to slow and prone to errors.<br/>
    /// 2. That was replaced by commandline parsing that is more correct and filters parts of the string correctly if needed.<br/>
    /// 3. In some cases we even need to recursively parse weird command line strings (e.g.: powershell commands)<br/>
    /// ===================================================================================================================<br/>   
    /// For future improvements on other unsolved issues we might refactor this class as follows:<br/>
    /// -> this parser needs to be extendable<br/>
    /// -> this parser should parse as little as possible of the original string to gain performance<br/>
    /// </summary>
    public sealed class CommandLineParser : ICommandLineParser
    {
        /// <summary>
        /// A caret escapes the next character: a delimiter after it is kept as text, and a CR or LF
        /// after it is dropped as a line continuation.
        /// </summary>
        private const char _doublequote = '"';
        private const char _singlequote = '\'';
        private const char _escape = '^';
        /// <summary>
        /// A run of these characters counts as one separator, and the first character of the run
        /// becomes the delimiter reported for the next token.
        /// </summary>
        private static readonly HashSet<char> _delimiters = new HashSet<char>() { ',', ';', '=', ' ', '\t' };
        private static readonly HashSet<char> _crlf = new HashSet<char>() { '\r', '\n', };

        public void Parse(TextReader commandLineReader, Action<(string, char, int)> handler)
        {
            if (commandLineReader == null) throw new ArgumentNullException(nameof(commandLineReader));
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            // Tracks the previous character so a quote right after a quote, or a character right
            // after a caret, can be recognised.
            char last = '\0';
            char current = '\0';
            int pos = -1;
            var sb = new StringBuilder();
            char lastDelimiter = '\0';
            int startIndex = 0;

            // Advances last, current and pos together; pos is the zero-based index of current in
            // the input.
            bool next()
            {
                var o = commandLineReader.Read();
                if (o == -1)
                    return false;

                last = current;
                current = (char) o;
                pos++;
                return true;
            }

            // Empty tokens are never reported, but startIndex and lastDelimiter still move past
            // the delimiter run.
            void emit()
            {
                if (sb.Length != 0)
                    handler((sb.ToString(), lastDelimiter, startIndex));

                sb.Clear();
                startIndex = pos + 1;
                lastDelimiter = current;
            }

            bool doublequote = false;
            bool singlequote = false;

            while (next())
            {
                if (current == _doublequote)
                {
                    if (!doublequote)
                    {
                        // Two double quotes in a row, e.g. a""b, keep one literal quote in the
                        // token.
                        if (last == _doublequote)
                            sb.Append(_doublequote);

                        doublequote = true;
                    }
                    else
                    {
                        doublequote = false;
                    }
                }
                else if (!doublequote && current == _singlequote)
                {
                    if (!singlequote)
                    {
                        if (last == _singlequote)
                            sb.Append(_singlequote);

                        singlequote = true;
                    }
                    else
                    {
                        singlequote = false;
                    }
                }
                else if (!doublequote && !singlequote && last != _escape && _delimiters.Contains(current))
                {
                    // Peek returns -1 at end of input; cast to char it is not a delimiter, so the
                    // loop stops.
                    while (_delimiters.Contains((char) commandLineReader.Peek()))
                    {
                        next();
                    }

                    emit();
                }
                else if (last == _escape && _crlf.Contains(current))
                {
                    // dont add the current character
                    // check if next character is also cr lf -> the filter it too!
                    var peek = (char) commandLineReader.Peek();
                    // Also drops the second half of an escaped CRLF or LFCR pair, but not a
                    // repeated CR or LF.
                    if (peek != current && _crlf.Contains(peek))
                    {
                        next();
                    }
                }
                else if (current != _escape)
                {
                    sb.Append(current);
                }
            }

            // Reports the last token, which has no delimiter after it.
            emit();
        }

        public void Parse(string commandLine, Action<(string, char, int)> handler)
        {
            // Only the string overload rejects empty input; the reader overload returns no tokens
            // instead.
            if (string.IsNullOrEmpty(commandLine))
            {
                throw new ArgumentException("commandLine cannot be null or empty", nameof(commandLine));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            using (var reader = new StringReader(commandLine))
            {
                Parse(reader, handler);
            }
        }

        /// <summary>
        /// Hint: "Parse2" is not a meaningful method name and this overload needs to be removed (it exists because of integration issues in commit: 7813f8d3)
        /// </summary>
        public List<(string next, char delimiter, int sourceStartIndex)> Parse2(TextReader commandLineReader)
        {
            var retVal = new List<(string next, char delimiter, int sourceStartIndex)>();
            Parse(commandLineReader, (next) =>
            {
                retVal.Add(next);
            });
            return retVal;
        }

        /// <summary>
        /// Hint: "Parse2" is not a meaningful method name and this overload needs to be removed (it exists because of integration issues in commit: 7813f8d3)
        /// </summary>
        public List<(string next, char delimiter, int sourceStartIndex)> Parse2(string commandLine)
        {
            var retVal = new List<(string next, char delimiter, int sourceStartIndex)>();
            Parse(commandLine, (next) =>
            {
                retVal.Add(next);
            });
            return retVal;
        }

        /// <summary>
        /// The same as Parse(), but checks if the current command line is not "risky" and it might be Powershell.<br/>
        /// If that is the case, then it picks the "sub command line" and parses the weird construct.<br/>
        /// Note: May not be correctly detecting a command as powershell (as can't do it as well as Windows can - doesn't exactly say its not just returns and lets Windows say)<br/>
        /// </summary>
        public List<NextDelimIndex> ParseWithPowershellSupport(string commandLine, string subCommandlineHint = "; &")
        {
            var retVal = new List<NextDelimIndex>();

            Parse(commandLine, (next) =>
            {
                retVal.Add(new NextDelimIndex() { next = next.Item1, delimiter = next.Item2, sourceStartIndex = next.Item3});

                // Tokens after the hint are parsed again and appended right after the token that
                // holds it, so retVal mixes outer and inner tokens in that order.
                var indexSubCommandlineHint = next.Item1.IndexOf(subCommandlineHint);
                if (indexSubCommandlineHint >= 0)
                {
                    // The inner sourceStartIndex values are relative to the trimmed sub-command
                    // string, not to the original command line.
                    var subCommandLine = next.Item1.Substring(indexSubCommandlineHint + subCommandlineHint.Length).Trim();
                    // Throws ArgumentException when the hint ends the token and the remaining text
                    // is empty.
                    Parse(subCommandLine, (n) =>
                    {   // Note: This might fail here (not very likely as there are other checks around the powershell areas but _might_ be good to check/test during QA
                        retVal.Add(new NextDelimIndex() { next = n.Item1, delimiter = n.Item2, sourceStartIndex = n.Item3 });
                    });
                }
            });
            return retVal;
        }
    }

    public class NextDelimIndex
    {
        public string next { get; set; }
        public char delimiter { get; set; }
        public int sourceStartIndex { get; set; }
    }
}
