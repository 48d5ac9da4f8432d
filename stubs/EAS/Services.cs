// Stand-in for the EAS application server's service registry (EAS.Services): the attributes
// that bind a service class to its interface, and the container that finds and creates it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EAS.Services
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ServiceBindAttribute : Attribute
    {
        public ServiceBindAttribute(Type serviceType) { ServiceType = serviceType; }
        public Type ServiceType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceObjectAttribute : Attribute
    {
        public ServiceObjectAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    public static class ServiceContainer
    {
        /// <summary>Creates the class bound to T by [ServiceBind(typeof(T))] in the loaded
        /// assemblies, loading those in the program's folder first.</summary>
        public static T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public static object GetService(Type serviceType)
        {
            LoadFolder();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.IsAbstract) continue;
                    if (t.GetCustomAttributes(typeof(ServiceBindAttribute), false)
                         .Cast<ServiceBindAttribute>().Any(a => a.ServiceType == serviceType))
                        return Activator.CreateInstance(t);
                }
            }
            throw new InvalidOperationException("No service is bound to " + serviceType.FullName);
        }

        static bool loaded;

        static void LoadFolder()
        {
            if (loaded) return;
            loaded = true;
            var names = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToList();
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                if (names.Contains(Path.GetFileNameWithoutExtension(file))) continue;
                try { Assembly.LoadFrom(file); } catch (BadImageFormatException) { }
            }
        }
    }
}
