/*
 * Gives a stack trace as text through a static property: the runtime's Environment.StackTrace when
 * it is non-empty, otherwise text built frame by frame from a StackTrace captured with file
 * information. The private setter does nothing, so the value is recomputed on every read.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Globalization;

namespace NorbeVex.AuthServer.Core.Extensions
{
    [DebuggerStepThrough]
    public static class Diagnostics
    {
        [DebuggerHidden]
        public static string StackTrace
        {
            get
            {
                if (!String.IsNullOrEmpty(Environment.StackTrace))
                {
                    return Environment.StackTrace;
                }

                StringBuilder sb = new StringBuilder();

                // Passing true asks for file names and line and column numbers; without symbols
                // these come back as null and zero.
                var stackTrace = new StackTrace(true); // Set true to get file info, if available

                MethodBase callingMethod = null;
                foreach (var frame in stackTrace.GetFrames())
                {
                    callingMethod = frame.GetMethod();

                    if (callingMethod == null)
                    {
                        continue;
                    }

                    sb.Append(frame.GetFileName() + ":" + frame.GetFileLineNumber() + ":" + frame.GetFileColumnNumber() + ":");
                    sb.Append((callingMethod.IsPrivate ? "private " : "") + (callingMethod.IsPublic ? "public " : ":"));
                    sb.Append(callingMethod.Name + Environment.NewLine);
                    callingMethod.GetParameters().Select(x => sb.Append(String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2} {3}", x.Name, x.ParameterType, x.HasDefaultValue ? x.DefaultValue.ToString() : String.Empty, Environment.NewLine)));
                }
                return sb.ToString();
            }
            private set { }
        }
    }
}
