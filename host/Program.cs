// The application server's part: resolves the service bound to the interface named, converts
// each JSON argument to its parameter's type, calls the method and prints the result as JSON.
//   host IXxx method [json-arg ...]
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using EAS.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENRABEX.Host
{
    public static class Program
    {
        /// <summary>
        /// Returns the process exit code: 0 after printing a result, 1 when the called method
        /// threw, 2 for bad usage, an unknown interface or no fitting overload.
        /// </summary>
        public static int Main(string[] args)
        {
            var culture = new CultureInfo("zh-CN");
            // Threads started later that set no culture of their own also get zh-CN.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            // UTF-8 without a byte order mark, so the output begins with the JSON text itself.
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: host IXxx method [json-arg ...]");
                return 2;
            }
            // "IFoo" becomes "RENRABEX.BLL.IFoo", looked up case-sensitively in the assembly of
            // IBasic; a miss gives null.
            var contract = typeof(RENRABEX.BLL.IBasic).Assembly.GetType("RENRABEX.BLL." + args[0]);
            if (contract == null)
            {
                Console.Error.WriteLine("no interface " + args[0]);
                return 2;
            }
            // Each argument must be valid JSON, so strings need quotes; a parse error throws here,
            // before any method is tried.
            var values = args.Skip(2).Select(a => JToken.Parse(a)).ToArray();
            // Only methods declared on the interface itself are seen, because GetMethods on an
            // interface type leaves out its base interfaces.
            var methods = contract.GetMethods().Where(m => m.Name == args[1] && m.GetParameters().Length == values.Length);
            foreach (var method in methods)
            {
                object[] arguments;
                try
                {
                    // If any argument fails to convert, this overload is skipped and the next one
                    // with the same count is tried.
                    arguments = method.GetParameters().Select((p, i) => values[i].ToObject(p.ParameterType)).ToArray();
                }
                catch (Exception)
                {
                    continue;
                }
                object service = ServiceContainer.GetService(contract);
                object result;
                try
                {
                    result = method.Invoke(service, arguments);
                }
                catch (TargetInvocationException e)
                {
                    // Invoke wraps whatever the method threw; the inner exception is that original
                    // exception.
                    Console.Error.WriteLine(e.InnerException);
                    return 1;
                }
                // A void method yields null, which prints as null.
                Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
                return 0;
            }
            // Reached when no overload exists or none accepted the converted arguments.
            Console.Error.WriteLine("no method " + args[1] + " of " + values.Length + " arguments fits");
            return 2;
        }
    }
}
