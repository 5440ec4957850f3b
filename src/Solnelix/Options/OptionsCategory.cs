/*
 * Exposes the public fields and properties of a subclass that carry an OptionAttribute as named
 * options, reached by reflection. Each lookup goes through GetOptionMember, which scans the
 * members for an OptionAttribute with a matching optionName; get, set, type, attribute and
 * visibility queries all build on it. Reads convert the stored value to a requested type with
 * Convert.ChangeType. SetOptionValue converts the incoming value back to the member's own type,
 * writes it and reports the change to Options.OnOptionChanged. Dropdown lists, element labels and
 * visibility come from public methods on the subclass named in attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Reflection;
using Solnelix.Reflection;

namespace Solnelix.Options
{
    /// <summary>
    /// A base class that can reference any number of options stored as fields. Can also link to other option categories.
    /// </summary>
    public class OptionsCategory
    {
        // --------------------------------------------------------------------------
        public string CategoryName { get { return GetType().GetCustomAttribute<OptionCategoryAttribute>(_inherit: true)?.categoryName ?? string.Empty; } }

        // --------------------------------------------------------------------------
        public List<string> OptionNames { get { return Members.ConvertAll(x => x.GetCustomAttribute<OptionAttribute>(_inherit: true)?.optionName); } }

        // --------------------------------------------------------------------------
        public bool OptionExists(string _optionName)
        {
            // An option exists when a public member carries an OptionAttribute with this exact,
            // case-sensitive name.
            return GetOptionMember(_optionName) != null;
        }

        // --------------------------------------------------------------------------
        public T GetOptionValue<T>(string _optionName)
        {
            // The cast follows conversion, so T must be a type Convert.ChangeType can produce; for
            // example, an int option holding 5 comes back as 5f when T is float.
            return (T)GetOptionValue(_optionName, typeof(T));
        }

        // --------------------------------------------------------------------------
        public object GetOptionValue(string _optionName)
        {
            // Converting to the member's declared type returns the value boxed as the option's own
            // type.
            return GetOptionValue(_optionName, GetOptionType(_optionName));
        }

        // --------------------------------------------------------------------------
        public object GetOptionValue(string _optionName, Type _convertToType)
        {
            // Get value from either field or property
            MemberInfo member = GetOptionMember(_optionName);
            // An unknown option name gives null instead of throwing.
            if (member == null) { return null; }
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;
            
            // Get value
            object value = null;
            if (field != null) { value = field.GetValue(this); }
            // A member is either a field or a property, so only one of these assignments applies;
            // properties are read through their getter.
            if (property != null) { value = property.GetValue(this, null); }
            
            // Convert to input type.
            return Convert.ChangeType(value, _convertToType);
        }

        // --------------------------------------------------------------------------
        public void SetOptionValue(string _optionName, object _value)
        {
            // Set value from either field or property
            MemberInfo member = GetOptionMember(_optionName);
            // Unknown names are ignored, with no conversion and no change notification.
            if (member == null) { return; }
            FieldInfo field = member as FieldInfo;
            // The value is converted to the member's type first, so a float 2.7 from a slider
            // becomes 3 for an int option.
            PropertyInfo property = member as PropertyInfo;

            // Convert to same value as put in
            object value = Convert.ChangeType(_value, GetOptionType(_optionName));
            
            // Set back either field or property
            if (field != null) { field.SetValue(this, value); }
            // A property without a public setter stays unchanged, but the notification below is
            // still sent with the converted value.
            if (property != null)
            {
                MethodInfo setMethod = property.GetSetMethod();
                if (setMethod != null) { setMethod.Invoke(this, new object[] { value }); }
            }

            // Send off that something has changed.
            Options.OnOptionChanged(_optionName, value, this);
        }

        // --------------------------------------------------------------------------
        public IList GetOptionList(string _optionName, Type _type)
        {
            // Get Dropdown method attribute
            OptionDropdownAttribute oda = GetOptionAttribute<OptionDropdownAttribute>(_optionName);
            // An option without an OptionDropdownAttribute has no list, so null is returned.
            if (oda == null) { return null; }

            // Get a method.
            MethodInfo method = GetType().GetMethod(oda.method);
            // The method is looked up by name among the runtime type's public methods, called with
            // no arguments, and its result is cast to IList.
            if (method == null) { return null; }

            // Invoke that function
            var result = method.Invoke(this, new object[0]);
            return (IList)result;
        }

        // --------------------------------------------------------------------------
        public string ConvertElement2String(string _optionName, object _value)
        {
            // Get Dropdown method attribute
            OptionDropdownAttribute oda = GetOptionAttribute<OptionDropdownAttribute>(_optionName);
            if (oda == null) { return null; }

            // Get a method.
            MethodInfo method = GetType().GetMethod(oda.element2String);
            // The element-to-string method is called with the single list element, and its return
            // is cast to string.
            if (method == null) { return null; }

            // Invoke that function
            return (string)method.Invoke(this, new object[] { _value });
        }

        // --------------------------------------------------------------------------
        public T GetOptionAttribute<T>(string _optionName) where T : Attribute
        {
            // Get field or property
            MemberInfo member = GetOptionMember(_optionName);
            // Null for an unknown option, which is why callers such as OptionSliderUI check the
            // result.
            if (member == null) { return null; }

            // Get Attributes
            return member.GetCustomAttribute<T>(_inherit: true);
        }

        // --------------------------------------------------------------------------
        public T[] GetOptionAttributes<T>(string _optionName) where T : Attribute
        {
            // Get field or property
            MemberInfo member = GetOptionMember(_optionName);
            // An unknown option gives null rather than an empty array.
            if (member == null) { return null; }

            // Get Attributes
            return member.GetCustomAttributes<T>(_inherit: true).ToArray();
        }

        // --------------------------------------------------------------------------
        public Type GetOptionType(string _optionName)
        {
            // Get either field or property
            MemberInfo member = GetOptionMember(_optionName);
            // Null for an unknown option name.
            if (member == null) { return null; }
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;

            // Get type
            if (field != null) { return field.FieldType; }
            if (property != null) { return property.PropertyType; }
            return null;
        }

        // --------------------------------------------------------------------------
        public bool GetOptionVisibility(string _optionName)
        {
            // Get all visibility methods
            OptionVisibilityAttribute[] ovas = GetOptionAttributes<OptionVisibilityAttribute>(_optionName);
            // Visibility is an AND over the listed methods: it stops at the first false, skips a
            // method name that isn't found, and treats an option with no attributes as visible.
            foreach (var ova in ovas)
            {
                // Get a method.
                MethodInfo method = GetType().GetMethod(ova.method);
                if (method == null) { continue; }

                // Invoke that function.
                var result = (bool)method.Invoke(this, new object[0]);
                // Each named method must take no arguments and return bool.
                if (!result) { return false; }
            }

            // All returned true
            return true;
        }

        // --------------------------------------------------------------------------
        /// <summary>
        /// List of all the public fields and properties.
        /// </summary>
        List<MemberInfo> Members
        {
            get
            {
                // A new list is built on every access, and each option lookup uses it, so every
                // call reflects over all public fields and properties again.
                List<MemberInfo> members = new List<MemberInfo>();

                // Add fields
                foreach (var @field in GetType().GetFields()) { members.Add(@field); }

                // Add properties
                foreach (var prop in GetType().GetProperties()) { members.Add(prop); }

                return members;
            }
        }
        
        // --------------------------------------------------------------------------
        /// <summary>
        /// Returns a property/field with the searched option name
        /// </summary>
        public MemberInfo GetOptionMember(string _fieldName)
        {
            // Fields are added before properties, so if a field and a property share an optionName
            // the field is found; null when nothing matches.
            return Members.Find(x =>
            {
                // Check if attribute exists.
                var oa = x.GetCustomAttribute<OptionAttribute>(_inherit: true);
                // Public members without an OptionAttribute are never treated as options.
                if (oa == null) { return false; }

                // Check value
                if (oa.optionName != _fieldName) { return false; }

                // Return this.
                return true;
            });
        }
    }
}
