/*
 * Helpers for the JSONObject type. They add a value whether the target is an array or an object,
 * find an array element by a string field, and read a field as text.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Solnelix.Utils
{
    public static class JSONObjectExtensions
    {
        /// <summary>
        /// Arrays take the value alone and ignore _fieldName. Any other type gets a named field.
        /// </summary>
        public static void AddFieldIfField( this JSONObject _this, string _fieldName, string _string )
        {
            if( _this.type == JSONObject.Type.ARRAY )
            {
                _this.Add( _string );
            }
            else
            {
                _this.AddField( _fieldName, _string );
            }
        }
        
        public static void AddFieldIfField( this JSONObject _this, string _fieldName, JSONObject _jsonObject )
        {
            if( _this.type == JSONObject.Type.ARRAY )
            {
                _this.Add( _jsonObject );
            }
            else
            {
                _this.AddField( _fieldName, _jsonObject );
            }
        }

        /// <summary>
        /// Returns the first element in list whose _fieldName field is a string equal to _value, or
        /// null when none matches. list must not be null.
        /// </summary>
        public static JSONObject FindElementWithFieldnameAndValue( this JSONObject _this, string _fieldName, string _value )
        {
            return _this.list.Find(
                delegate( JSONObject _current )
                {
                    string fieldValue = string.Empty;
                    if( _current.GetField( out fieldValue, _fieldName, string.Empty ) && fieldValue == _value )
                    {
                        return true;
                    }

                    return false;
                }
            );
        }

        public static string GetFieldAsString( this JSONObject _this, string _fieldName )
        {
            var thisJSON = _this.GetField( _fieldName );
            // When the lookup result tests false with !, returns an empty string instead of
            // reading str.
            return !thisJSON? string.Empty : thisJSON.str;
        }
    }
}
