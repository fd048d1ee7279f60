/*
 * Wraps an ILogSink and turns typed logging calls (traces, variable dumps, collections,
 * exceptions) into LogEntry records whose CssClass string marks their kind ("", "init", "perf",
 * "info", "warn", "error"). Nearly every public method funnels into logMsg or logMsgFormat, which
 * stamp each entry with the session's TenantId and the sink's ModuleName. Lists and dictionaries
 * expand into a header entry plus one entry per element. Exceptions produce a text entry and then
 * an AppError record on the same sink. Set TenantId and ModuleName before logging, because entries
 * read them at the moment they are built.
 */
using NorbeVex.Library.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace NorbeVex.Rules.Utils
{
    public class LogSession
    {
        /// <summary>
        /// Copied into each entry built by logMsg and logMsgFormat; it stays null until a caller
        /// assigns it.
        /// </summary>
        public string TenantId { get; set; }
        public ILogSink Log { get; set; }

        /// <summary>
        /// Sink precedence: a supplied sink wins; otherwise the DAL factory is asked; if that
        /// throws for any reason, an in-memory sink is used so logging calls never hit a null Log.
        /// </summary>
        public LogSession(ILogSink log = null)
        {
            if (log != null)
            {
                this.Log = log;
                return;
            }
            try
            {
                // The cast sits inside the try, so a factory result that is not an ILogSink also
                // falls back to MemoryLog.
                this.Log = (ILogSink)DALImplementationFactory.GetDALImplementation(typeof(ILogSink));
            }
            catch
            {
                this.Log = new MemoryLog();
            }
        }

        public void UserAction(string action)
        {
            this.logMsg(action, "");
        }

        public void MethodEntry(string classname, string methodname)
        {
            // The entry text is whatever TwoInfo builds from the two label/value pairs, followed
            // by " starts".
            this.logMsg(LogMask.TwoInfo("Class", classname, "Method", methodname) + " starts", "");
        }

        public void MethodExit(string methodname)
        {
            this.logMsg(methodname + " ends", "");
        }

        public void ParameterInfo(string paramName, object paramValue)
        {
            this.logVariable(paramName, paramValue, "");
        }

        public void VariableInfo(string name, object value)
        {
            this.logVariable(name, value, "");
        }

        /// <summary>
        /// Overload resolution uses the static type: a list passed as a plain object binds to
        /// VariableInfo(string, object) and is logged through its own ToString, not element by
        /// element.
        /// </summary>
        public void VariableInfo<T>(string name, IList<T> lst)
        {
            this.logList<T>(name, lst, "");
        }

        public void VariableInfo<TKey, TValue>(string name, IDictionary<TKey, TValue> lst)
        {
            this.logDictionary<TKey, TValue>(name, lst, "");
        }

        /// <summary>
        /// The entry gets the "warn" class whatever class the calling path used, and it is sent
        /// straight to the sink without TenantId or ModuleName.
        /// </summary>
        public void EmptyVariableCollection(string name)
        {
            LogEntry entry = new LogEntry();
            entry.Message = LogMask.NullCollection(name);
            entry.CssClass = "warn";
            this.Log.Log(entry);
        }

        public void OutputInfo(string name, object value)
        {
            this.logVariable(name, value, "");
        }

        public void OutputInfo<T>(string name, IList<T> lst)
        {
            this.logList<T>(name, lst, "");
        }

        public void OutputInfo<TKey, TValue>(string name, IDictionary<TKey, TValue> lst)
        {
            this.logDictionary<TKey, TValue>(name, lst, "");
        }

        public void ConfigInfo(string configKey, object configValue)
        {
            this.logVariable(configKey, configValue, "");
        }

        public void EnvironmentInfo(string infoKey, object infoValue)
        {
            this.logVariable(infoKey, infoValue, "");
        }

        public void Trace(string msg)
        {
            this.logMsg(msg, "");
        }

        public void InitialisationTrace(string msg)
        {
            this.logMsg(msg, "init");
        }

        /// <summary>
        /// It uses the same empty class as Trace, so verbose and plain traces look the same in the
        /// sink.
        /// </summary>
        public void VerboseTrace(string msg)
        {
            this.logMsg(msg, "");
        }

        /// <summary>
        /// A placeholder index beyond the supplied args makes string.Format throw inside
        /// logMsgFormat, and nothing here catches it.
        /// </summary>
        public void Trace(string format, params object[] args)
        {
            this.logMsgFormat(format, args, "");
        }

        public void InitialisationTrace(string format, params object[] args)
        {
            this.logMsgFormat(format, args, "init");
        }

        public void VerboseTrace(string format, params object[] args)
        {
            this.logMsgFormat(format, args, "");
        }

        public void PerformanceTrace(string msg)
        {
            this.logMsg(msg, "perf");
        }

        public void PerformanceTrace(string format, params object[] args)
        {
            this.logMsgFormat(format, args, "perf");
        }

        public void SpecialInfoTrace(string msg)
        {
            this.logMsg(msg, "info");
        }

        public void SpecialInfoTrace(string format, params object[] args)
        {
            this.logMsgFormat(format, args, "info");
        }

        public void Warning(string msg)
        {
            this.logMsg(msg, "warn");
        }

        public void Warning(string format, params object[] args)
        {
            this.logMsgFormat(format, args, "warn");
        }

        /// <summary>
        /// An empty message means logExceptionMsg skips the "Exception occurred" line and logs only
        /// the exception details.
        /// </summary>
        public void Warning(System.Exception e)
        {
            this.Warning(e, "");
        }

        public void Warning(System.Exception e, string msg)
        {
            this.logExceptionMsg(e, msg, "warn");
        }

        public void Warning(System.Exception e, string format, params object[] args)
        {
            this.logExceptionMsgFormat(e, format, args, "warn");
        }

        public void Exception(string msg)
        {
            this.logMsg(msg, "error");
        }

        public void Exception(string format, params object[] args)
        {
            this.logMsgFormat(format, args, "error");
        }

        public void Exception(System.Exception e)
        {
            this.Exception(e, "");
        }

        public void Exception(System.Exception e, string msg)
        {
            this.logExceptionMsg(e, msg, "error");
        }

        public void Exception(System.Exception e, string format, params object[] args)
        {
            this.logExceptionMsgFormat(e, format, args, "error");
        }

        /// <summary>
        /// Stored on the sink rather than the session, so every session sharing one sink also
        /// shares this value.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return this.Log.ModuleName;
            }
            set
            {
                this.Log.ModuleName = value;
            }
        }

        /// <summary>
        /// Null values become the literal text "null" instead of reaching KeyValue as null.
        /// </summary>
        private void logVariable(string name, object value, string cssClass = "")
        {
            if (value == null)
            {
                this.logNullVariable(name, cssClass);
                return;
            }
            this.logMsg(LogMask.KeyValue(name, value), cssClass);
        }

        private void logNullVariable(string name, string cssClass)
        {
            this.logMsg(LogMask.KeyValue(name, "null"), cssClass);
        }

        /// <summary>
        /// A null or empty dictionary yields one warning from EmptyVariableCollection. Otherwise,
        /// for {"a":1,"b":null} it logs the header, then KeyValue("a","1"), then
        /// KeyValue("b","null").
        /// </summary>
        private void logDictionary<TKey, TValue>(string name, IDictionary<TKey, TValue> dict, string cssClass = "")
        {
            if (dict != null && dict.Count > 0)
            {
                this.logMsg(string.Format("'{0}' dictionary contains:", name), cssClass);
                foreach (KeyValuePair<TKey, TValue> pair in dict)
                {
                    if (pair.Value != null)
                    {
                        ILoggable loggable = pair.Value as ILoggable;
                        if (loggable != null)
                        {
                            // The value is turned into a string first, so KeyValue always gets
                            // text, and ILoggable values get their HTML form.
                            this.logVariable(pair.Key.ToString(), loggable.ToHtmlLogString(), cssClass);
                        }
                        else
                        {
                            this.logVariable(pair.Key.ToString(), pair.Value.ToString(), cssClass);
                        }
                    }
                    else
                    {
                        this.logNullVariable(pair.Key.ToString(), cssClass);
                    }
                }
            }
            else
            {
                this.EmptyVariableCollection(name);
            }
        }

        /// <summary>
        /// Non-null items are logged bare, without the list name. A null item is labelled by its
        /// zero-based position: a null third element logs as "item 2" = null.
        /// </summary>
        private void logList<T>(string name, IList<T> lst, string cssClass = "")
        {
            if (lst != null && lst.Count > 0)
            {
                this.logMsg(string.Format("'{0}' list contains:", name), cssClass);
                int index = 0;
                foreach (T item in lst)
                {
                    if (item != null)
                    {
                        ILoggable loggable = item as ILoggable;
                        if (loggable != null)
                        {
                            this.logMsg(loggable.ToHtmlLogString(), cssClass);
                        }
                        else
                        {
                            this.logMsg(item.ToString(), cssClass);
                        }
                    }
                    else
                    {
                        this.logNullVariable("item " + index.ToString(), cssClass);
                    }
                    // The counter advances for every item, not just null ones, so the label always
                    // matches the item's real position.
                    index++;
                }
            }
            else
            {
                this.EmptyVariableCollection(name);
            }
        }

        /// <summary>
        /// The "Exception occurred" line is added only when msg has text; the exception details
        /// follow either way.
        /// </summary>
        private void logExceptionMsg(System.Exception e, string msg, string cssClass = "")
        {
            if (!string.IsNullOrEmpty(msg))
            {
                this.logMsg(string.Format("Exception occurred: {0}", msg), cssClass);
            }
            this.logExceptionInfo(e, cssClass);
        }

        private void logExceptionMsgFormat(System.Exception e, string format, object[] args, string cssClass = "")
        {
            // The prefix is joined to format with no space, and args fill the combined string, so
            // placeholders in the prefix-free format keep their indexes. This header line is
            // logged even when format is empty.
            this.logMsgFormat("Exception occurred:" + format, args, cssClass);
            this.logExceptionInfo(e, cssClass);
        }

        private void logMsg(string msg, string cssClass = "")
        {
            LogEntry entry = new LogEntry();
            entry.CssClass = cssClass;
            entry.TenantId = this.TenantId;
            entry.ModuleName = this.ModuleName;
            entry.Message = msg;
            this.Log.Log(entry);
        }

        private void logMsgFormat(string format, object[] args, string cssClass = "")
        {
            LogEntry entry = new LogEntry();
            entry.CssClass = cssClass;
            entry.TenantId = this.TenantId;
            entry.ModuleName = this.ModuleName;
            entry.Message = string.Format(format, args);
            this.Log.Log(entry);
        }

        /// <summary>
        /// Walks the InnerException chain recursively. An outer "A" with inner "B" gives "AInner
        /// Exception:B". A null exception gives an empty string.
        /// </summary>
        private static string GetExceptionMsg(System.Exception e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (e != null)
            {
                stringBuilder.Append(e.Message);
                if (e.InnerException != null)
                {
                    stringBuilder.Append("Inner Exception:" + GetExceptionMsg(e.InnerException));
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Logs two records: a plain text entry, then an AppError that includes the current HTTP
        /// context when one exists.
        /// </summary>
        private void logExceptionInfo(System.Exception e, string cssClass)
        {
            // This text entry always uses the empty class; only the AppError record carries the
            // caller's cssClass.
            this.logMsg("Exception: " + GetExceptionMsg(e), "");
            // Any exception thrown while building or logging the AppError is swallowed, so the
            // call returns normally after the text entry is logged.
            try
            {
                if (HttpContext.Current != null)
                {
                    this.Log.Log(new AppError(e, HttpContext.Current), cssClass);
                }
                else
                {
                    this.Log.Log(new AppError(e), cssClass);
                }
            }
            catch
            {
            }
        }
    }
}
