/*
 * Serializable string-to-bool dictionary type for inspector-editable model options.
 */
using System;
using AdvancedInspector;

[Serializable] public class ModelOptionsDict : UDictionary<string, bool> {}
