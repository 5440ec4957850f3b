// Stand-in for SRDebugger's options tab: the options of an options object (SROptions.Current),
// found by reflection as the panel finds them (public properties with a getter and public
// parameterless void methods, under their Category, in their Sort order), read, set and pressed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SRDebugger.Internal
{
    /// <summary>One entry of the options tab: a property (a value shown and set) or a method (a button).</summary>
    public sealed class OptionDefinition
    {
        readonly object target;

        public string Name { get; private set; }
        public string Category { get; private set; }
        public int SortPriority { get; private set; }
        public PropertyInfo Property { get; private set; }
        public MethodInfo Method { get; private set; }

        internal OptionDefinition(object _target, MemberInfo _member)
        {
            target = _target;
            Name = _member.Name;
            var category = _member.GetCustomAttribute<CategoryAttribute>();
            Category = category != null ? category.Category : "Default";
            var sort = _member.GetCustomAttribute<SROptions.SortAttribute>();
            SortPriority = sort != null ? sort.SortPriority : 0;
            Property = _member as PropertyInfo;
            Method = _member as MethodInfo;
        }

        /// <summary>A property without a public setter is shown but cannot be changed.</summary>
        public bool IsReadOnly { get { return Property == null || Property.GetSetMethod() == null; } }

        /// <summary>The property's value (what the panel shows); a getter that throws is logged and shows nothing.</summary>
        public object Value
        {
            get { return Call(() => Property.GetValue(target)); }
            set { Call(() => { Property.SetValue(target, Convert.ChangeType(value, Property.PropertyType, CultureInfo.InvariantCulture)); return null; }); }
        }

        /// <summary>Presses the method's button.</summary>
        public void Invoke()
        {
            Call(() => Method.Invoke(target, null));
        }

        /// <summary>Runs a reflected call; what the option's own code throws goes to the log, as the engine logs a button's exception.</summary>
        static object Call(Func<object> _call)
        {
            try
            {
                return _call();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    public static class SRDebuggerUtil
    {
        /// <summary>The options of _options, by category, then sort priority, then name.</summary>
        public static IList<OptionDefinition> ScanForOptions(object _options)
        {
            Type type = _options.GetType();
            IEnumerable<MemberInfo> properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.GetGetMethod() != null);
            IEnumerable<MemberInfo> methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .Where(m => !m.IsSpecialName && m.ReturnType == typeof(void) && m.GetParameters().Length == 0);
            return properties.Concat(methods).Select(m => new OptionDefinition(_options, m))
                .OrderBy(o => o.Category, StringComparer.Ordinal).ThenBy(o => o.SortPriority).ThenBy(o => o.Name, StringComparer.Ordinal).ToList();
        }
    }
}
