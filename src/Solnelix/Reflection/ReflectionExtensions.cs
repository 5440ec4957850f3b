/*
 * Reflection helpers that read and write fields or properties by name, look members up across a
 * type's base classes, list subclasses, and scan scene GameObjects for component fields that point
 * at given objects. GetMemberValue keeps found MemberInfo objects in a static dictionary keyed by
 * type and then by name. SetMemberValue and GetMemberInfo query reflection again on each call. The
 * name lookups use the All flag set, so public, private, static and instance members all match.
 * FindAllReferences uses GetReturnType to label each hit and returns the hits as ReflectionResult
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Linq;
using UnityEngine;
using Solnelix;

namespace Solnelix.Reflection
{
    /// <summary>
    /// One hit from FindAllReferences: the GameObject, the component and the field that holds a
    /// searched value, plus the GameObject's path.
    /// </summary>
    public class ReflectionResult
    {
        public GameObject go;
        public Component component;
        public FieldInfo field;
        public string path = string.Empty;
        public string info = string.Empty;
    }
    
    public static class ReflectionExtensions
    {
        /// <summary>
        /// Keyed by the target instance itself; lookups read it but no entries are added to it.
        /// </summary>
        private static Dictionary<object, Type> cachedTypes;
        /// <summary>
        /// Maps a type to the members already found on it, keyed by the exact name string that was
        /// requested.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, MemberInfo>> cachedMembers;

        /// <summary>
        /// IgnoreCase makes a request for "health" also find a member named "Health".
        /// FlattenHierarchy adds public and protected static members of base classes.
        /// </summary>
        public static BindingFlags All
        {
            get
            {
                return BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.IgnoreReturn;
            }
        }

        /// <summary>
        /// Returns a field's value or a property's getter result, or null when the name matches
        /// neither.
        /// </summary>
        public static object GetMemberValue( this object _target, string _fieldName )
        {
            if( cachedTypes == null )
            {
                cachedTypes = new Dictionary<object, Type>();
            }
            if( cachedMembers == null )
            {
                cachedMembers = new Dictionary<Type, Dictionary<string, MemberInfo>>();
            }
            Type type;
            // _target must not be null, because ContainsKey throws on a null key.
            if( cachedTypes.ContainsKey( _target ) )
            {
                type = cachedTypes[ _target ];
            }
            else
            {                
                type = _target.GetType();
            }

            MemberInfo memberInfo = null;
            // Case-insensitive matching can resolve "hp" and "HP" to the same member, but each
            // spelling gets its own cache entry.
            if( cachedMembers.ContainsKey( type ) && cachedMembers[ type ].ContainsKey( _fieldName ) )
            {
                memberInfo = cachedMembers[ type ][ _fieldName ];
            }
            else
            {
                MemberInfo[] members = type.GetMember( _fieldName, All );

                if( members != null && members.Length > 0 )
                {
                    // Only the first match is used. If it is a method or a nested type, neither
                    // branch below applies and null is returned. A name with no match is not
                    // cached, so it is looked up again on the next call.
                    memberInfo = members[ 0 ];

                    if( !cachedMembers.ContainsKey( type ) )
                    {
                        cachedMembers.Add( type, new Dictionary<string, MemberInfo>() );
                    }
                    if( !cachedMembers[ type ].ContainsKey( _fieldName ) )
                    {
                        cachedMembers[ type ].Add( _fieldName, memberInfo );
                    }
                }
            }
            
            if( memberInfo != null )
            {
                FieldInfo fieldInfo = memberInfo as FieldInfo;
                if( fieldInfo != null )
                {
                    return fieldInfo.GetValue( _target );
                }

                PropertyInfo propertyInfo = memberInfo as PropertyInfo;
                if( propertyInfo != null )
                {
                    return propertyInfo.GetValue( _target, null );
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true after the value is written. Returns false for a null target, an unknown
        /// name, or a property with no setter. Nothing is cached.
        /// </summary>
        public static bool SetMemberValue( this object _target, string _fieldName, object _object )
        {

            if( _target == null )
            {
                return false;
            }
            Type type = _target.GetType();
            MemberInfo[] members = type.GetMember( _fieldName, All );

            // Keeps only exact-case matches from the case-insensitive lookup, so "hp" will not
            // write to a field named "HP".
            members = members.Where( x => x.Name == _fieldName ).ToArray();

            if( members.Length > 0 )
            {
                FieldInfo fieldInfo = members[ 0 ] as FieldInfo;
                PropertyInfo propertyInfo = members[ 0 ] as PropertyInfo;

                if( fieldInfo != null )
                {
                    fieldInfo.SetValue( _target, _object );
                    return true;
                }

                if( propertyInfo != null )
                {
                    // GetSetMethod(true) also returns private setters, so a property with a
                    // private set can be written. A get-only property returns false.
                    MethodInfo propertyMethodSetter = propertyInfo.GetSetMethod( true );

                    if( propertyMethodSetter != null )
                    {
                        propertyInfo.SetValue( _target, _object, null );
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Searches the runtime type, then each base type in turn. At each level it tries a field,
        /// then a property, then a method, limited to the kinds flagged in _memberTypes, and
        /// returns the first hit. For example, with MemberTypes.Property only, fields and methods
        /// of that name are ignored. A null object or no match gives null.
        /// </summary>
        public static MemberInfo GetMemberInfo( this object _object, string _memberName, MemberTypes _memberTypes = MemberTypes.All )
        {
            if( _object != null )
            {
                Type type = _object.GetType();

                while( type != null && type.BaseType != type )
                {
                    if( _memberTypes.HasFlag( MemberTypes.Field ) )
                    {
                        MemberInfo memberInfo = type.GetField( _memberName, All );
                        if( memberInfo != null )
                        {
                            return memberInfo;
                        }
                    }

                    if( _memberTypes.HasFlag( MemberTypes.Property ) )
                    {
                        MemberInfo memberInfo = type.GetProperty( _memberName, All );
                        if( memberInfo != null )
                        {
                            return memberInfo;
                        }
                    }

                    if( _memberTypes.HasFlag( MemberTypes.Method ) )
                    {
                        MemberInfo[] methods = type.GetMember( _memberName, MemberTypes.Method, All );
                        MemberInfo memberInfo = methods.Length > 0 ? methods[ 0 ] : null;
                        if( memberInfo != null )
                        {
                            return memberInfo;
                        }
                    }

                    // System.Object's BaseType is null, so the loop ends after that level.
                    type = type.BaseType;
                }
            }

            return null;
        }

        /// <summary>
        /// By default it lists instance members declared on each level, so walking the hierarchy
        /// lists each member once.
        /// </summary>
        public static List<MemberInfo> GetMembers( this object _target, Predicate<MemberInfo> _match = null )
        {
            return GetMembers( _target, BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic, _match );
        }

        public static List<MemberInfo> GetMembers( this object _target, BindingFlags _flags )
        {
            return GetMembers( _target, _flags, null );
        }

        /// <summary>
        /// Collects members from the runtime type up to, but not including, System.Object, then
        /// filters with _match when one is given. For example, m =&gt; m is FieldInfo keeps only
        /// fields. _target must not be null.
        /// </summary>
        public static List<MemberInfo> GetMembers( this object _target, BindingFlags _bindingFlags, Predicate<MemberInfo> _match )
        {
            Type type = _target.GetType();
            List<MemberInfo> members = new List<MemberInfo>();
            
            while( type != null && type != typeof( object ) )
            {
                members.AddRange( type.GetMembers( _bindingFlags ) );
                type = type.BaseType;
            }

            if( _match != null )
            {
                members = members.FindAll( _match );
            }
            return members;
        }
        
        /// <summary>
        /// Gives a field's type or a property's type, with the property getter's return type as a
        /// fallback. Methods, events and other members give null.
        /// </summary>
        public static Type GetReturnType( this MemberInfo _memberInfo )
        {
            if( _memberInfo is FieldInfo )
            {
                return ( _memberInfo as FieldInfo ).FieldType;
            }

            if( _memberInfo is PropertyInfo )
            {
                Type type = ( _memberInfo as PropertyInfo ).PropertyType;
                if( type != null )
                {
                    return type;
                }

                type = ( _memberInfo as PropertyInfo ).GetGetMethod( true ).ReturnType;
                if( type != null )
                {
                    return type;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the first attribute of type T on the member, or null when there is none.
        /// _inherit also searches the ancestors' declarations.
        /// </summary>
        public static T GetCustomAttribute< T >( this MemberInfo _type, bool _inherit = true ) where T : Attribute
        {
            T[] attributes = _type.GetCustomAttributes( typeof( T ), _inherit ) as T[];
            if( attributes.Length > 0 )
            {
                return attributes[ 0 ];
            }

            return null;
        }
        
        public static List<Type> FindSubClassesOf<T>( bool _allAssemblies = false )
        {
            if( _allAssemblies )
            {
                // Scans every loaded assembly and tests with IsAssignableFrom. The result
                // therefore includes T itself and, when T is an interface, every type that
                // implements it.
                return new List<Type>(
                    AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany( domainAssembly=>domainAssembly.GetTypes(), ( domainAssembly, type ) => new {
                            assembly = domainAssembly,
                            assemblyType = type
                        })
                        .Where(z => typeof(T).IsAssignableFrom(z.assemblyType))
                        .Select( z => z.assemblyType )
                );
            }

            // Without _allAssemblies only T's own assembly is scanned. IsSubclassOf leaves out T
            // itself and any interface implementers.
            System.Type baseType = typeof( T );
            var assembly = baseType.Assembly;
            return new List<Type>( 
                assembly.GetTypes()
                    .Where( t => t.IsSubclassOf( baseType ) )
            );
        }
        
        public static T[] GetCustomAttributes<T>( this MemberInfo _type, bool _inherit = true ) where T : Attribute
        {
            return _type.GetCustomAttributes( typeof( T ), _inherit ) as T[];
        }

        /// <summary>
        /// GetBaseDefinition returns the declaration in the class that first introduced the method,
        /// so a different declaring type means this method overrides it. Non-virtual methods and
        /// newly introduced virtual methods give false.
        /// </summary>
        public static bool IsOverride( this MethodInfo _methodInfo )
        {
            return _methodInfo.GetBaseDefinition().DeclaringType != _methodInfo.DeclaringType;
        }
        
      /// <summary>
      /// Gives one ReflectionResult per GameObject, component and field whose value is one of the
      /// searched objects, or is a list or array holding one.
      /// </summary>
      public static List<ReflectionResult> FindAllReferences( List<object> _searchValue, List<GameObject> _allObjectsCache = null )
		{
			// With no list supplied it scans FindObjectsOfType<GameObject>(), which skips inactive
			// objects. Passing a prebuilt list lets several searches share one scan.
			if( _allObjectsCache == null )
			{
				_allObjectsCache = new List<GameObject>( UnityEngine.Object.FindObjectsOfType<GameObject>() );
			}
			List<ReflectionResult> results = new List<ReflectionResult>();
			
			foreach( GameObject go in _allObjectsCache )
			{
				Component[] components = go.GetComponents<Component>();

				foreach( Component component in components )
				{
					// Null entries are skipped before GetType is called on them.
					if( component == null )
					{
						continue;
					}
						
					// Transform and GridObject components are never inspected.
					if( component.GetType() == typeof( Transform ) || component.GetType() == typeof( GridObject ) )
					{
						continue;
					}
					List<FieldInfo> fieldList = new List<FieldInfo>();
					// Walks each class level with DeclaredOnly, because GetFields does not return
					// private fields declared on base types. This way inherited private
					// [SerializeField] fields are checked too.
					for( Type fieldOwner = component.GetType(); fieldOwner != null; fieldOwner = fieldOwner.BaseType )
					{
						fieldList.AddRange( fieldOwner.GetFields( ReflectionExtensions.All | BindingFlags.DeclaredOnly ) );
					}
					FieldInfo[] fileds = fieldList.ToArray();
					foreach( FieldInfo field in fileds )
					{
						// Only public fields and fields marked [SerializeField] are read.
						if( field.IsPublic || field.GetCustomAttribute<SerializeField>( true ) != null )
						{
							object fieldValue = field.GetValue( component );
							
							if( fieldValue != null )
							{
								bool foundMatch = false;
								// == between object operands compares references. Only the exact
								// searched instances match, and boxed value types never match.
								if( _searchValue.Exists( x=>x == fieldValue ) )
								{
									foundMatch = true;
								}
								
								// One value can pass more than one of these tests, since an array
								// is also an IList. foundMatch just records that at least one test
								// passed.
								IList fieldListValue = fieldValue as IList;
								if( fieldListValue != null && _searchValue.Exists( x=>fieldListValue.Contains(x) ) )
								{
									foundMatch = true;
								}

								Array fieldArrayValue = fieldValue as Array;
								if( fieldArrayValue != null && _searchValue.Exists( x=>fieldArrayValue.ContainsObject(x) ) )
								{
									foundMatch = true;
								}

								if( foundMatch )
								{
									// This string (path, component, field and type name) is used
									// only to drop hits containing "EditorPlusSceneObjects". The
									// stored path is the GameObject path alone.
									string pathPlusMember = " (" + ReflectionExtensions.GetReturnType( field ).Name.Replace(".", string.Empty) + ")";
									pathPlusMember = go.transform.Path() + "/" + component.GetType().Name.Replace(".", string.Empty) + "." + field.Name + pathPlusMember;
									if( pathPlusMember.Contains( "EditorPlusSceneObjects") )
									{
										continue;
									}
									ReflectionResult result = new ReflectionResult();
									result.path = go.transform.Path();;
									result.go = go;
									result.component = component;
									result.field = field;
									results.Add( result );
								}
							}
						}
					}
				}
			}
			
			return results;
		}
    }
}
