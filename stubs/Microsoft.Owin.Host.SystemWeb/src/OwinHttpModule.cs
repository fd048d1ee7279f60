// Stand-in for Microsoft.Owin.Host.SystemWeb's OwinHttpModule: finds the application's OWIN startup
// class, builds its pipeline once, and runs each request through it at AuthenticateRequest. The end
// of the pipeline hands the request on to ASP.NET (MVC, Web API); middleware code after its call to
// the next component runs at EndRequest. A middleware that answers itself completes the request.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Microsoft.Owin.Host.SystemWeb;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

[assembly: PreApplicationStartMethod(typeof(OwinHttpModule), "Register")]

namespace Microsoft.Owin.Host.SystemWeb
{
    public sealed class OwinHttpModule : IHttpModule
    {
        private static readonly object BuildLock = new object();
        private static AppFunc _pipeline;
        private static bool _registered;

        /// <summary>Registers the module, unless the setting owin:AutomaticAppStartup is false.</summary>
        public static void Register()
        {
            if (_registered || string.Equals(ConfigurationManager.AppSettings["owin:AutomaticAppStartup"], "false", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            _registered = true;
            HttpApplication.RegisterModule(typeof(OwinHttpModule));
        }

        public void Init(HttpApplication application)
        {
            var run = new EventHandlerTaskAsyncHelper((sender, e) => BeginRequestAsync(new HttpContextWrapper(((HttpApplication)sender).Context)));
            var end = new EventHandlerTaskAsyncHelper((sender, e) => EndRequestAsync(new HttpContextWrapper(((HttpApplication)sender).Context)));
            application.AddOnAuthenticateRequestAsync(run.BeginEventHandler, run.EndEventHandler);
            application.AddOnEndRequestAsync(end.BeginEventHandler, end.EndEventHandler);
            application.PreSendRequestHeaders += (sender, e) =>
            {
                var state = OwinRequestState.Of(new HttpContextWrapper(((HttpApplication)sender).Context));
                if (state != null)
                {
                    state.SendingHeaders();
                }
            };
        }

        public void Dispose()
        {
        }

        /// <summary>The pipeline of the startup class, built once for the application.</summary>
        public static AppFunc Pipeline
        {
            get
            {
                lock (BuildLock)
                {
                    return _pipeline ?? (_pipeline = Build(FindStartup(), HttpRuntime.AppDomainAppId));
                }
            }
        }

        public static AppFunc Build(Type startupType, string appName)
        {
            var builder = new AppBuilder();
            builder.Properties["host.AppName"] = appName;
            builder.Properties["builder.DefaultApp"] = new AppFunc(OwinRequestState.ExitToAspNet);
            var startup = Activator.CreateInstance(startupType);
            startupType.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(startup, new object[] { builder });
            return (AppFunc)builder.Build(typeof(AppFunc));
        }

        /// <summary>
        /// The setting owin:appStartup (a type name), else an assembly's OwinStartup attribute, else
        /// a class named Startup with a public Configuration(IAppBuilder) method.
        /// </summary>
        public static Type FindStartup()
        {
            var assemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToList();
            var name = ConfigurationManager.AppSettings["owin:appStartup"];
            if (!string.IsNullOrEmpty(name))
            {
                return Type.GetType(name, false) ?? assemblies.Select(a => a.GetType(name, false)).First(t => t != null);
            }
            var attribute = assemblies.SelectMany(a => a.GetCustomAttributes(typeof(OwinStartupAttribute), false)).Cast<OwinStartupAttribute>().FirstOrDefault();
            if (attribute != null)
            {
                return attribute.StartupType;
            }
            var startups = assemblies.SelectMany(Types).Where(t => t.Name == "Startup" && t.GetMethod("Configuration", new[] { typeof(IAppBuilder) }) != null).ToList();
            if (startups.Count != 1)
            {
                throw new EntryPointNotFoundException("No single OWIN startup class found (" + startups.Count + " classes named Startup); set owin:appStartup.");
            }
            return startups[0];
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Runs the request into the pipeline until the pipeline hands it on to ASP.NET or answers it.</summary>
        public static Task BeginRequestAsync(HttpContextBase context)
        {
            return BeginRequestAsync(context, Pipeline);
        }

        public static async Task BeginRequestAsync(HttpContextBase context, AppFunc pipeline)
        {
            var state = new OwinRequestState(context);
            state.Run(pipeline);
            if (await Task.WhenAny(state.Pipeline, state.Exited) == state.Pipeline)
            {
                await state.Pipeline;
                state.SendingHeaders();
                context.ApplicationInstance?.CompleteRequest();
            }
            else
            {
                state.Headers.Apply();
            }
        }

        /// <summary>Lets the middleware finish after ASP.NET has handled the request.</summary>
        public static async Task EndRequestAsync(HttpContextBase context)
        {
            var state = OwinRequestState.Of(context);
            if (state != null && !state.Pipeline.IsCompleted)
            {
                state.SendingHeaders();
                state.Resume();
                await state.Pipeline;
                state.Headers.Apply();
            }
        }
    }
}
