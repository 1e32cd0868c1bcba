// Stand-in for the host's assembly loader (torneTec.HostCoreServer.AssemblyLoader and
// torneTec.HostCoreServer.AssemblyLoad): finds classes and attributes in the assemblies the host has
// loaded, and sets [Parameter] properties by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace torneTec.HostCoreServer
{
    public static class AssemblyLoader
    {
        private static readonly List<Assembly> assemblies = new List<Assembly> { typeof(AssemblyLoader).Assembly };

        /// <summary>Loads the plug-in assemblies; the host's own assembly is always loaded.</summary>
        public static void Load(params Assembly[] plugins)
        {
            lock (assemblies)
            {
                assemblies.AddRange(plugins.Except(assemblies));
            }
        }

        internal static IEnumerable<Type> Types
        {
            get
            {
                lock (assemblies)
                {
                    return assemblies.SelectMany(a => a.GetTypes()).ToList();
                }
            }
        }

        /// <summary>A new object of the class with the full name key, or of the first class implementing T when key is null.</summary>
        public static T CreateObject<T>(string key) => CreateObject<T>(key, new object[0]);

        public static T CreateObject<T>(string key, object[] args) =>
            Create<T>(Types.FirstOrDefault(t => Creatable<T>(t) && (key == null || t.FullName == key)), args);

        /// <summary>A new object of the first class implementing T that carries an attribute matching the given one.</summary>
        public static T CreateObjectHavingAttribute<T>(Attribute attribute) =>
            Create<T>(Types.FirstOrDefault(t => Creatable<T>(t) && t.GetCustomAttributes(attribute.GetType(), false).Cast<Attribute>().Any(a => a.Match(attribute))), new object[0]);

        /// <summary>Every T attribute on the loaded classes whose full name contains the filter (all for an empty filter).</summary>
        public static ICollection<T> ShowAllInstalledAttributes<T>(string filter = null) where T : Attribute =>
            Types.Where(t => string.IsNullOrEmpty(filter) || t.FullName.Contains(filter)).SelectMany(t => t.GetCustomAttributes<T>(false)).ToList();

        private static bool Creatable<T>(Type type) => type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type);

        private static T Create<T>(Type type, object[] args) =>
            type == null ? default : (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
    }
}

namespace torneTec.HostCoreServer.AssemblyLoad
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Collects named parameters: ParameterCreator.Create.Add(name, value).Finish.</summary>
    public class ParameterCreator
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public static ParameterCreator Create => new ParameterCreator();

        public IDictionary<string, object> Finish => parameters;

        public ParameterCreator Add(string name, object value)
        {
            parameters.Add(name, value);
            return this;
        }
    }

    public static class PropertySetter
    {
        /// <summary>Sets, for each value, the first [Parameter] property of that name whose type accepts the value.</summary>
        public static void Set(object target, IDictionary<string, object> parameters)
        {
            foreach (var parameter in parameters)
            {
                PropertyInfo property = target.GetType().GetProperties().FirstOrDefault(p =>
                    p.CanWrite && p.GetCustomAttribute<ParameterAttribute>()?.Name == parameter.Key &&
                    (parameter.Value == null ? !p.PropertyType.IsValueType : p.PropertyType.IsInstanceOfType(parameter.Value)));
                property?.SetValue(target, parameter.Value);
            }
        }
    }
}
