using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using Xunit;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// Every view of the TormeLia site (the .aspx, .ascx and .Master files under Views/ and Areas/,
    /// and the areas' .cshtml) compiled as ASP.NET compiles it on its first request, in an
    /// application host of the site folder: a view written against a model, member or resource
    /// that is not there fails here.
    /// </summary>
    public class ViewCompilationTests
    {
        [Fact]
        public void Every_view_of_the_site_compiles()
        {
            string site = Site();
            var views = new[] { "Views", "Areas" }.Select(folder => Path.Combine(site, folder)).Where(Directory.Exists)
                .SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                .Where(file => new[] { ".aspx", ".ascx", ".master" }.Contains(Path.GetExtension(file).ToLowerInvariant())
                    || (file.EndsWith(".cshtml", StringComparison.OrdinalIgnoreCase) && file.StartsWith(Path.Combine(site, "Areas"))))
                .Select(file => "~" + file.Substring(site.Length))
                .OrderBy(path => path)
                .ToArray();

            string[] failures = InSiteHost<ViewCompiler>(site, compiler => compiler.Compile(views));

            Assert.True(views.Length > 0, "no views under " + site);
            Assert.True(failures.Length == 0, failures.Length + " of " + views.Length + " views do not compile:\n" + string.Join("\n", failures));
        }

        /// <summary>The site folder, TormeLia/site, above the tests' folder.</summary>
        internal static string Site()
        {
            string site = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(site, "TormeLia", "site")))
            {
                site = Path.GetDirectoryName(site.TrimEnd('/'));
            }
            return Path.Combine(site, "TormeLia", "site");
        }

        /// <summary>Runs the work in an application host of the site.</summary>
        internal static string[] InSiteHost<THost>(string site, Func<THost, string[]> work) where THost : InSiteWork
        {
            // The host's type is loaded in the site's application domain, which finds it in bin/.
            string copy = Path.Combine(site, "bin", Path.GetFileName(typeof(THost).Assembly.Location));
            File.Copy(typeof(THost).Assembly.Location, copy, true);
            try
            {
                return work((THost)ApplicationHost.CreateApplicationHost(typeof(THost), "/", site));
            }
            finally
            {
                File.Delete(copy);
            }
        }
    }

    /// <summary>Work the tests run inside the site's application domain, kept alive for as long as they hold it.</summary>
    public abstract class InSiteWork : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>Compiles views inside the site's application domain.</summary>
    public sealed class ViewCompiler : InSiteWork
    {
        public string[] Compile(string[] virtualPaths)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
            var failures = new List<string>();
            foreach (string path in virtualPaths)
            {
                try
                {
                    // Without a build provider for its extension (Razor's is registered in Web.config) a view is not compiled at all.
                    if (BuildManager.GetCompiledType(path) == null)
                    {
                        failures.Add(path + ":\n  no build provider compiles it");
                    }
                }
                catch (Exception ex)
                {
                    // ASP.NET wraps the compiler's failure; its results hold every error of the view
                    // and of the views compiled with it in one batch (their folder), by file.
                    var messages = new List<string>();
                    for (Exception e = ex; e != null; e = e.InnerException)
                    {
                        messages.Add(e.Message);
                        var results = e.GetType().GetProperty("Results")?.GetValue(e) as CompilerResults;
                        if (results != null)
                        {
                            messages.AddRange(results.Errors.Cast<CompilerError>().Where(c => !c.IsWarning).Select(c => Path.GetFileName(c.FileName) + " line " + c.Line + ": " + c.ErrorNumber + " " + c.ErrorText));
                        }
                    }
                    failures.Add(path + ":\n  " + string.Join("\n  ", messages.Distinct()));
                }
            }
            return failures.ToArray();
        }
    }
}
