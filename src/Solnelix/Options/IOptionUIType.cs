namespace Solnelix.Options
{
    /// <summary>
    /// A component of an option widget prefab. @ref OptionUI calls InitField on every one of them
    /// when it builds the widget for an option.
    /// </summary>
    public interface IOptionUIType
    {
        /// <summary>
        /// Binds the widget to one option of a category.
        /// </summary>
        /// <param name="_optionName">The option's member name in the category.</param>
        /// <param name="_oa">The option's attribute (display name and settings).</param>
        /// <param name="_category">The category that holds the option's value.</param>
        void InitField(string _optionName, OptionAttribute _oa, OptionsCategory _category);
    }
}
