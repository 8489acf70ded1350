using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A simple reference to a field, property or a zero or one param method.
///
/// Properties are not single point, meaning you can store multiple references to any member.
/// This is particularly useful for support for Undo in the editor.
///
/// Normally you should be using the 'Value' property unless you are sure of what you are doing.
///
/// Serializable in the editor via a custom drawer. The stored references persist through
/// serialization.
///
/// When no referenced has been set, the value is undefined and will return the default 
/// values.
/// </summary>
public class Property<T> : Property
{
	public bool canGet { get { return (accessType & AccessType.Get) != 0; } }
	public bool canSet { get { return (accessType & AccessType.Set) != 0; } }
	public bool canCall    { get { return (accessType & AccessType.Call) != 0; } }

	AccessType accessType;

	public virtual bool IsCompatible(Type checkType)
	{
		// void is rejected so a method without return value never gets Get.
		return checkType != typeof(void) && checkType.IsCompatible(typeof(T));
	}


	protected override Field field
	{
		set
		{
			// Base setter runs first because it sets fieldType, which GetAccessType reads.
			base.field = value;
			accessType = GetAccessType(value.member, fieldType);
		}
	}

	AccessType GetAccessType(MemberInfo memberInfo, FieldType fieldType)
	{
		var access = AccessType.No;

		switch(fieldType)
		{
			case FieldType.Field:
				{
					var fieldInfo = (FieldInfo)memberInfo;
					if(IsCompatible(fieldInfo.FieldType))
					{
						access |= AccessType.Get | AccessType.Set;
					}
				}
				break;
			case FieldType.Property:
				{
					var propertyInfo = (PropertyInfo)memberInfo;
					if(IsCompatible(propertyInfo.PropertyType))
					{
						if(propertyInfo.CanRead)
						{
							access |= AccessType.Get;
						}
						if(propertyInfo.CanWrite)
						{
							access |= AccessType.Set;
						}
					}
				}
				break;
			case FieldType.Method:
				{
					var methodInfo = (MethodInfo)memberInfo;
					var parameters = methodInfo.GetParameters();
					// A zero-parameter method can always be called, and also read if its return
					// type fits; one compatible parameter makes it a setter; more parameters give
					// no access.
					if(parameters.Length == 0)
					{
						access |= AccessType.Call;
						if(IsCompatible(methodInfo.ReturnType))
						{
							access |= AccessType.Get;
						}
					}
					else if(parameters.Length == 1 && IsCompatible(parameters[0].ParameterType))
					{
						access |= AccessType.Set;
					}
				}
				break;
		}

		return access;
	}

	public TypeInfo GetTypeInfo(MemberInfo memberInfo)
	{
		var typeInfo = new TypeInfo();
		typeInfo.fieldType = GetFieldType(memberInfo);
		typeInfo.accessType = GetAccessType(memberInfo, typeInfo.fieldType);
		return typeInfo;
	}

	/// <summary>
	/// Gets or sets the value.
	///
	/// Check if Get and/or Set is relevant.
	///
	/// When the value has not been initialized, or an error occurred returns default value of T.
	/// </summary>
	public T Value
	{
		get
		{
			// After deserialization this resolves the member by name before the access flags are
			// read.
			CheckDirty();
			if(!canGet)
			{
				return default(T);
			}

			switch(fieldType)
			{
				case FieldType.Field:
					// The cast unboxes, so for value types the stored runtime type must be exactly
					// T.
					return (T)((FieldInfo)field.member).GetValue(field.instance);
				case FieldType.Property:
					return (T)((PropertyInfo)field.member).GetValue(field.instance, null);
				case FieldType.Method:
					return (T)((MethodInfo)field.member).Invoke(field.instance, null);
			}

			return default(T);
		}
		set
		{
			CheckDirty();
			if(!canSet)
			{
				return;
			}
			switch(fieldType)
			{
				case FieldType.Field:
					((FieldInfo)field.member).SetValue(field.instance, value);
					break;
				case FieldType.Property:
					((PropertyInfo)field.member).SetValue(field.instance, value, null);
					break;
				case FieldType.Method:
					((MethodInfo)field.member).Invoke(field.instance, new object[] { value });
					break;
			}
		}
	}

	/// <summary>
	/// Invokes the referenced method.
	/// </summary>
	public void Call()
	{
		CheckDirty();
		// Only zero-parameter methods get Call.
		if(!canCall)
		{
			return;
		}

		((MethodInfo)field.member).Invoke(field.instance, null);
	}
}

/// <summary>
/// A simple reference to a field, property or a zero or one params method.
///
/// Non-generic type, so can't use 'Value', but still can use other members.
///
/// Normally you should be using the generic type, but sometimes this can be useful.
/// </summary>
[Serializable]
public class Property : ISerializationCallbackReceiver
{
	/// <summary>
	/// Flags combine: a property with getter and setter has Get | Set, which is 6.
	/// </summary>
	[Flags]
	public enum AccessType
	{
		No   = 0,
		Call = 1,
		Get  = 2,
		Set  = 4
	}

	public enum FieldType
	{
		None     = 0,
		Field    = 1,
		Property = 2,
		Method   = 3
	}

	public struct TypeInfo
	{
		public FieldType fieldType;
		public AccessType accessType;

	}

	/// <summary>
	/// The GameObject, Component or ScriptableObject that should be considered containing
	/// the referenced field/property/method.
	/// </summary>
	public UnityEngine.Object scope;

	/// <summary>
	/// Unity cannot serialize MemberInfo, so only this object and the name persist, and the member
	/// is looked up again from them.
	/// </summary>
	[SerializeField]
	UnityEngine.Object subscribed;

	[SerializeField]
	string fieldName;

	protected UnityEngine.Object Subscribed { get { return subscribed; } }

	protected struct Field
	{
		public MemberInfo member;
		public UnityEngine.Object instance;
		public string Name { get { return member == null ? null : member.Name; }}

		public Field(MemberInfo member, UnityEngine.Object instance)
		{
			this.member = member;
			this.instance = instance;
		}
	}

	Field _field;
	protected virtual Field field
	{
		get { return _field; }
		set
		{
			// Assigning here also overwrites the serialized pair, so every assignment persists.
			_field = value;
			subscribed = value.instance;
			fieldName = value.Name;
			fieldType = GetFieldType(value.member);
		}
	}

	/// <summary>
	/// Returns the relevant type for getter: field, property return value or
	/// the method return value.
	/// </summary>
	public Type GetterType()
	{
		return GetterType(fieldType, field.member);
	}

	public static Type GetterType(MemberInfo memberInfo)
	{
		return GetterType(GetFieldType(memberInfo), memberInfo);
	}

	public static Type GetterType(FieldType fieldType, MemberInfo memberInfo)
	{
		switch(fieldType)
		{
			case FieldType.Field:
				return ((FieldInfo)memberInfo).FieldType;
			case FieldType.Property:
				var property = ((PropertyInfo)memberInfo);
				// A write-only property reports void as getter type.
				return property.CanRead ? property.PropertyType : typeof(void);
			case FieldType.Method:
				return ((MethodInfo)memberInfo).ReturnType;
		}

		return typeof(void);
	}

	/// <summary>
	/// Returns the relevant type for setter: field, property or the first parameter
	/// of the method.
	/// </summary>
	public Type SetterType()
	{
		return SetterType(fieldType, field.member);
	}

	public static Type SetterType(MemberInfo memberInfo)
	{
		return SetterType(GetFieldType(memberInfo), memberInfo);
	}

	public static Type SetterType(FieldType fieldType, MemberInfo memberInfo)
	{
		switch(fieldType)
		{
			case FieldType.Field:
				return ((FieldInfo)memberInfo).FieldType;
			case FieldType.Property:
				var property = ((PropertyInfo)memberInfo);
				return property.CanWrite ? property.PropertyType : typeof(void);
			case FieldType.Method:
				var parameters = ((MethodInfo)memberInfo).GetParameters();
				return parameters.Length == 1 ? parameters[0].ParameterType : typeof(void);
		}

		return typeof(void);
	}

	public static FieldType GetFieldType(MemberInfo memberInfo)
	{
		// A null member maps to None.
		MemberTypes memberType = memberInfo == null ? 0 : memberInfo.MemberType;
		if((memberType & MemberTypes.Field) != 0)
		{
			return FieldType.Field;
		}
		if((memberType & MemberTypes.Property) != 0)
		{
			return FieldType.Property;
		}
		if((memberType & MemberTypes.Method) != 0)
		{
			return FieldType.Method;
		}

		return FieldType.None;
	}

	/// <summary>
	/// Provides a type of the referenced field/property/method. Can be used to identify
	/// the referenced member type (ie. if it's a field or a zero or one param method).
	/// </summary>
	protected FieldType fieldType { get; private set; }
	
	/// <summary>
	/// Starts dirty so the first access resolves the member even without deserialization.
	/// </summary>
	bool dirty = true;

	/// <summary>
	/// Invoked before the object is serialized.
	/// </summary>
	public void OnBeforeSerialize()
	{
	}

	/// <summary>
	/// Invoked after the object is deserialized. Marks the reference to be reinitialized
	/// on next use.
	/// </summary>
	public void OnAfterDeserialize()
	{
		// Unity may call this during loading, where most Unity calls are not allowed; resolution
		// waits for first use.
		dirty = true;
	}

	protected void CheckDirty()
	{
		if(dirty)
		{
			Initialize();
		}
	}

	void Initialize()
	{
		Initialize(subscribed, fieldName);
	}

	/// <summary>
	/// Initialize the specified obj and fieldString.
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="fieldString">Field string.</param>
	public virtual void Initialize(UnityEngine.Object obj, string fieldString)
	{
		// Cleared first, so a failed lookup is not retried on every access.
		dirty = false;

		if(obj == null || fieldString == null || fieldString == string.Empty)
		{
			// An empty Field gives None and no access, so Value returns default; through the
			// setter it also clears subscribed and fieldName.
			field = new Field();
		}
		else
		{
			var members = GetMembers(obj, fieldString);
			// Several members with this name, such as overloads, resolve to the first returned. If
			// none is found, the setter stores a null name, clearing fieldName.
			field = new Field(members.Length == 0 ? null : members[0], obj);
			if(field.member == null)
			{
				Debug.LogWarning("Coundn't find a member named '" + fieldString + "' in " + obj, obj);
			}
		}
	}

	/// <summary>
	/// Specifies the valid member types a Property references. For now thisi principally is only Method, Field or Property
	/// </summary>
	public static MemberTypes ValidTypes { get { return MemberTypes.Field | MemberTypes.Property | MemberTypes.Method; } }

	public static MemberInfo[] GetMembers(object obj, string fieldName = null)
	{
		// Only public members, static or instance, can be found.
		var bindFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
		if(fieldName == null)
		{
			// Without a name, members of every kind are returned, not only ValidTypes.
			return obj.GetType().GetMembers(bindFlags);
		}

		return obj.GetType().GetMember(fieldName, ValidTypes, bindFlags);
	}

	public override string ToString()
	{
		string name;
		if(field.member == null || field.instance == null)
		{
			name = "n/a";
		}
		else
		{
			name = field.instance.GetPath() + "." + field.member.Name;
		}
		return name;
	}

}
