/*
 * Stores field or property values by name and writes them onto a named component of a GameObject
 * through reflection. ComponentSettings holds the component name and a list of FieldDataPair
 * entries. SetData looks up each name as a public field and property, asks the entry's Data for a
 * value of that member's type, and assigns it. Data keeps one slot per supported kind and converts
 * between these slots and the member type in its GetData and SetData.
 */
namespace Solnelix
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;

    [Serializable]
    public class ComponentSettings
    {
        /// <summary>
        /// Passed to GetComponent(string), so it must be the component's type name.
        /// </summary>
        public string componentName = "-none-";
        public List<FieldDataPair> properties = new List<FieldDataPair>();

        /// <summary>
        /// Does nothing when prefab is null or has no component with that name. Entries whose name
        /// matches neither a public field nor a public property are skipped without any message.
        /// </summary>
        public void SetData(GameObject prefab)
        {
            if (prefab != null)
            {
                Component c = prefab.GetComponent(componentName);
                if (c != null)
                {
                    for (int i = 0; i < properties.Count; i++)
                    {
                        // The type is taken from the actual component instance, so members
                        // declared on the component's own derived type are found too.
                        Type t = c.GetType();
                        FieldInfo field = t.GetField(properties[i].fieldName);
                        PropertyInfo property = t.GetProperty(properties[i].fieldName);
                        
                        if (field != null || property != null)
                        {
                            Type type = field == null ? property.PropertyType : field.FieldType;

                            object data = null;
                            try
                            {
                                // Unsupported member types get null back from GetData, and that
                                // null is still passed on to SetMemberInfo.
                                data = properties[i].data.GetData(type);
                                
                                // data.Equals(null) also catches Unity objects that are destroyed
                                // or missing, because UnityEngine.Object overrides equality to
                                // report them as null; such values are written as a true null
                                // reference.
                                if (data == null || data.Equals(null))
                                {
                                    SetMemberInfo(c, null, field, property);
                                } else
                                {
                                    SetMemberInfo(c, data, field, property);
                                }
                            } catch (Exception e)
                            {
                                // Any failure in conversion or assignment is logged against
                                // prefab, and the loop moves on to the next entry. If GetData
                                // itself threw, data is still null in this message.
                                Debug.LogError("Could not parse data: " + data + " " + e, prefab);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The caller guarantees that at least one of fieldInfo and propertyInfo is non-null. Both
        /// are written when both are present.
        /// </summary>
        private void SetMemberInfo(Component component, object data, FieldInfo fieldInfo, PropertyInfo propertyInfo)
        {
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(component, data);
            }

            if (propertyInfo != null && propertyInfo.CanWrite) // We may not be able to set a property value. e.g. colour because it's a sub-component.
            {
                propertyInfo.SetValue(component, data, null);
            }
        }

    }

    [Serializable]
    public class FieldDataPair
    {
        public string fieldName = "-none-";
        public Data data = new Data();
    }

    [Serializable]
    public class Data
    {
        /// <summary>
        /// GetData reads only the slot matching the member's type; the other slots keep whatever
        /// was last stored in them.
        /// </summary>
        public UnityEngine.Object objectData;
        public string stringData = string.Empty;
        public int intData;
        public float floatData;
        public int enumData;
        public bool boolData;
        /// <summary>
        /// Holds Vector2, Vector3 and Vector4 values: Vector2 uses x and y, Vector3 adds z, and any
        /// unused components are ignored on read.
        /// </summary>
        public Vector4 vectorData = Vector4.zero;
        
        /// <summary>
        /// The checks run in order: UnityEngine.Object subclasses first, then enums, then exact
        /// matches on string, int, float, bool and the three vector types. Anything else returns
        /// null, including double and UnityEngine.Object itself, since IsSubclassOf is false for
        /// the type itself.
        /// </summary>
        public object GetData(Type type)
        {
            if (type.IsSubclassOf(typeof(UnityEngine.Object)))
            {
                return objectData;
            }

            if (type.IsEnum)
            {
                // Example: enumData 2 yields the enum member with value 2. A number with no
                // matching member still yields a boxed enum holding 2, because ToObject does not
                // validate.
                return Enum.ToObject(type, enumData);
            }

            if (type == typeof(string))
            {
                return stringData;
            }

            if (type == typeof(int))
            {
                return intData;
            }

            if (type == typeof(float))
            {
                return floatData;
            }

            if (type == typeof(bool))
            {
                return boolData;
            }

            if (type == typeof(Vector2))
            {
                return new Vector2(vectorData.x, vectorData.y);
            }

            if (type == typeof(Vector3))
            {
                return new Vector3(vectorData.x, vectorData.y, vectorData.z);
            }

            if (type == typeof(Vector4))
            {
                return vectorData;
            }

            return null;
        }

        /// <summary>
        /// Inverse of GetData: unpacks data into the slot for type. The casts throw if data is of
        /// another runtime type, or if it is null for any value type.
        /// </summary>
        public void SetData(object data, Type type)
        {
            if (type.IsSubclassOf(typeof(UnityEngine.Object)))
            {
                // Uses as, so a value that is not a Unity object stores null instead of throwing.
                objectData = data as UnityEngine.Object;
            }

            if (type.IsEnum)
            {
                // Unboxing to int succeeds only for enums whose underlying type is int; a
                // byte-backed enum throws here.
                enumData = (int)data;
            }

            if (type == typeof(string))
            {
                stringData = (string)data;
            }

            if (type == typeof(int))
            {
                intData = (int)data;
            }

            if (type == typeof(float))
            {
                floatData = (float)data;
            }

            if (type == typeof(bool))
            {
                boolData = (bool)data;
            }

            if (type == typeof(Vector2))
            {
                vectorData.x = ((Vector2)data).x;
                vectorData.y = ((Vector2)data).y;
            }

            if (type == typeof(Vector3))
            {
                vectorData.x = ((Vector3)data).x;
                vectorData.y = ((Vector3)data).y;
                vectorData.z = ((Vector3)data).z;
            }

            if (type == typeof(Vector4))
            {
                vectorData.x = ((Vector4)data).x;
                vectorData.y = ((Vector4)data).y;
                vectorData.z = ((Vector4)data).z;
                vectorData.w = ((Vector4)data).w;
            }
        }

        /// <summary>
        /// Clears the object, string, int and float slots. enumData, boolData and vectorData keep
        /// their current values.
        /// </summary>
        public void ResetData()
        {
            objectData = null;
            stringData = string.Empty;
            intData = 0;
            floatData = 0;
        }
    }
}
