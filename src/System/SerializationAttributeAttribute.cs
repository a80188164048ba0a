using System;

namespace System
{
	/// <summary>
	/// Only works on supported serializers.<br/><br/>
	/// Putting this attribute on another attribute/class/method/interface/etc will appropriately describe the casting variable type to serialize/deserialize on any supported serializers.<br/><br/><br/>
	/// Supported Serializers:<br/>
	/// PersistentData.cs
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SerializationAttributeAttribute : Attribute
	{
		public readonly Type SerializationAttribute;
		/// <summary>
		/// Members of the marked class are serialized only if they carry the attribute type given
		/// here. A null type matches no member.
		/// </summary>
		public SerializationAttributeAttribute(Type serializationAttribute)
		{
			SerializationAttribute = serializationAttribute;
		}
	}
}
