/*
 * Caches reflection data per type so serialization does not scan attributes again on each call.
 * GetTypeInfo builds a TypeInfo on first request and keeps it for as long as the program runs.
 * Each TypeInfo lists the type's properties and then its fields as MemberInfoInfo entries. Each
 * entry notes whether it carries GameSaveAttribute and reads its value as a field or a property.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Solnelix.Reflection;
using Solnelix.Saving;

public class TypeInfoCache
{
	/// <summary>
	/// Never cleared, so each type is scanned once.
	/// </summary>
	private static Dictionary<Type, TypeInfo> infos = new Dictionary<Type, TypeInfo>();
	
	public TypeInfoCache() {}
	public static TypeInfo GetTypeInfo( Type _type )
	{
		if (!infos.ContainsKey(_type))
		{
			TypeInfo info = new TypeInfo();
			info.Init(_type);
			infos.Add(_type, info);
		}
		return infos[_type];
	}
}

public class TypeInfo
{
	private Type type;
	private bool isGameSavePrefab;
	private bool isGameSave;
	private List<MemberInfoInfo> members = new List<MemberInfoInfo>();
	
	public TypeInfo() {}
	
	public void Init(Type _type)
	{
		type = _type;
		isGameSavePrefab = type.IsDefined(typeof(GameSavePrefabAttribute), true);
		isGameSave = type.IsDefined(typeof(GameSaveAttribute), true);
		
		List<MemberInfo> _members = new List<MemberInfo>();
		// Properties come first, so ToJSON writes saveable properties before fields.
		_members.AddRange(type.GetProperties(ReflectionExtensions.All));
		_members.AddRange(type.GetFields(ReflectionExtensions.All));
		
		foreach(MemberInfo mInfo in _members)
		{
			MemberInfoInfo info = new MemberInfoInfo();
			info.Init(mInfo);
			members.Add(info);
		}
	}
	
	public Type Type
	{
		get
		{
			return type;
		}
	}
	
	public List<MemberInfoInfo> Members
	{
		get
		{
			return members;
		}
	}
	
	public bool IsGameSavePrefab
	{
		get
		{
			return isGameSavePrefab;
		}
	}
	
	public bool IsGameSave
	{
		get
		{
			return isGameSave;
		}
	}
}

public class MemberInfoInfo
{
	private MemberInfo info;
	private bool isSavingAllowed;
	public string name = string.Empty;
	
	public MemberInfoInfo() {}
	public void Init(MemberInfo _info)
	{
		info = _info;
		isSavingAllowed = info.IsDefined(typeof(GameSaveAttribute), true);
		name = info.Name;
	}
	
	public MemberInfo MemberInfo
	{
		get
		{
			return info;
		}
	}
	
	public string Name
	{
		get
		{
			return name;
		}
	}

	public bool IsSavingAllowed
	{
		get
		{
			return isSavingAllowed;
		}
	}

	public object GetValue(object _object)
	{
		FieldInfo field = info as FieldInfo;
		if (field != null)
		{
			return field.GetValue(_object);
		}
		PropertyInfo property = info as PropertyInfo;
		if (property != null)
		{
			return property.GetValue(_object, null);
		}
		// Member kinds other than fields and properties yield null.
		return null;
	}
}
