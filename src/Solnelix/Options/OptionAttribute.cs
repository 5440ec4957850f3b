using System;

namespace Solnelix.Options
{
    /// <summary>
    /// An attribute to mark a category of options.
    /// </summary>
    public class OptionCategoryAttribute : Attribute
    {
        public string categoryName = string.Empty;
        public OptionCategoryAttribute(string _name) { categoryName = _name; }
    }
    
    /// <summary>
    /// An attribute to mark an option.
    /// </summary>
    public class OptionAttribute : Attribute
    {
        public string optionName = string.Empty;
        public string displayName = string.Empty;
        public OptionAttribute(string _name) { optionName = _name; }
    }

    /// <summary>
    /// An attribute to mark an option's sliders min and max.
    /// </summary>
    public class OptionSliderAttribute : Attribute
    {
        public float min;
        public float max;
        /// <summary>
        /// Takes ints but stores floats, so the bounds can only be whole numbers, such as 0 and
        /// 100.
        /// </summary>
        public OptionSliderAttribute(int _min, int _max) { min = _min; max = _max; }
    }

    /// <summary>
    /// An attribute to mark an option's dropdown list method.
    /// </summary>
    public class OptionDropdownAttribute : Attribute
    {
        /// <summary>
        /// Holds the names of public methods on the category, looked up by reflection: one returns
        /// the list of choices and the other turns one element into its display text.
        /// </summary>
        public string method = string.Empty;
        public string element2String = string.Empty;
        public OptionDropdownAttribute(string _method, string _element2String) { method = _method; element2String = _element2String; }
    }

    /// <summary>
    /// An attribute to mark an option's visibility activator
    /// </summary>
    public class OptionVisibilityAttribute : Attribute
    {
        /// <summary>
        /// Names a public parameterless method on the category that returns bool. Several of these
        /// attributes can stack, and all of them must return true.
        /// </summary>
        public string method = string.Empty;
        public OptionVisibilityAttribute(string _method) { method = _method; }
    }
}
