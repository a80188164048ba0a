/*
 * Writes an object graph to a stream and reads it back, recursing through SerializeObject and
 * DeserializeObject over a format of length-prefixed UTF-8 strings and raw primitive bytes. Each
 * value opens with one string: the null marker, the reference marker followed by an id value, or
 * an assembly name, then a type name and the contents. Reference types other than strings get ids
 * from a per-call table, so a shared or cyclic object is written once and later occurrences carry
 * only its id. An optional id provider maps objects to outside ids when writing and ids back to
 * objects when reading, and Deserialize can fill a given object instead of creating one.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using UnityEngine;

#pragma warning disable CS0618 // Type or member is obsolete

namespace System.Runtime.Serialization
{
	/// <summary>
	/// When the id provider throws this while a reference is being resolved, DeserializeObject
	/// returns the exception object as the value, and any member that would receive it is left
	/// unset.
	/// </summary>
	public class DeserializationException : SystemException
	{
		public DeserializationException()
		{
		}
	}
}

namespace System.Runtime.Serialization.Formatters.Binary
{
	public class HierarchicBinaryFormatter : IFormatter, IDisposable
	{
		/// <summary>
		/// The context and surrogate selector are ignored. Setting them has no effect. A binder, when
		/// set, resolves every type named in the stream; a type it answers null for is refused.
		/// </summary>
		public SerializationBinder Binder { get; set; }
		public StreamingContext Context { get { return default(StreamingContext); } set { } }
		public ISurrogateSelector SurrogateSelector { get { return null; } set { } }

		/// <summary>
		/// Used in both directions: object to id while writing, id to object while reading; a null
		/// result means no outside id.
		/// </summary>
		private readonly Converter<object, object> IdProvider;

		/// <summary>
		/// Each value's first string is compared with these markers where an assembly name would
		/// otherwise stand, and the null marker also ends a member list.
		/// </summary>
		private const string NullMarker = "\0";
		private const string ReferenceMarker = "\u0001";

		public HierarchicBinaryFormatter() : this(null)
		{
		}
		public HierarchicBinaryFormatter(Converter<object, object> idProvider)
		{
			IdProvider = idProvider;
		}

		public void Dispose()
		{
		}

		public void Serialize(Stream stream, object obj)
		{
			Serialize(stream, obj, null);
		}
		public void Serialize(Stream stream, object obj, Type[] defaultSerializationAttributes)
		{
			// Keyed by reference identity, so two equal but distinct objects still get separate
			// ids; the first new object gets id 0.
			Dictionary<object, object> ids = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			int nextId = 0;
			SerializeObject(stream, obj, ids, ref nextId, IdProvider, defaultSerializationAttributes);
		}

		private static readonly ConcurrentDictionary<Type, ReadOnlyCollection<KeyValuePair<MemberInfo, byte[]>>> cachedMemberInfos = new ConcurrentDictionary<Type, ReadOnlyCollection<KeyValuePair<MemberInfo, byte[]>>>();
		private static void SerializeObject(Stream stream, object obj, Dictionary<object, object> ids, ref int nextId, Converter<object, object> idProvider, Type[] defaultSerializationAttributes)
		{
			try
			{
				bool writeContents = true;
				if (obj == null)
					WriteBytes(stream, NullMarker);
				else
				{
					if (!obj.GetType().IsValueType && obj.GetType() != typeof(string))
					{
						object id = null;
						// An object seen before reuses its id and skips its contents: a list
						// holding the same object twice writes it in full with id 0, then the
						// marker and 0 alone. The id is stored before the contents, so a cycle
						// back to the object also stops here. A provider id likewise suppresses
						// the contents.
						if (!ids.TryGetValue(obj, out id) && idProvider != null)
							if ((id = idProvider(obj)) != null)
								ids.Add(obj, id);

						if (id != null)
							writeContents = false;
						else
							ids.Add(obj, id = nextId++);

						WriteBytes(stream, ReferenceMarker);

						// The id goes through this same routine, so an assigned int is written
						// with its own assembly and type names.
						SerializeObject(stream, id, ids, ref nextId, idProvider, defaultSerializationAttributes);
					}

					if (writeContents)
					{
						WriteBytes(stream, obj.GetType().Assembly.FullName);
						WriteBytes(stream, obj.GetType().FullName);
						if (obj != null && (obj.GetType() == typeof(string) || obj.GetType() == typeof(byte[])))
						{
							if (obj.GetType() == typeof(string))
								WriteBytes(stream, (string)obj);
							else
								WriteBytes(stream, obj);
						}
						else
						{
							// Primitives, decimals, dates and enums are written raw. Other structs
							// fall through to member-by-member writing.
							if (!obj.GetType().IsValueType || !WriteBytes(stream, obj))
							{
								if (obj is IList list)
								{
									// Lists write a count and then each element. Reading rebuilds
									// arrays by index and other lists through IList.Add.
									WriteBytes(stream, list.Count);
									foreach (object value in list)
										SerializeObject(stream, value, ids, ref nextId, idProvider, defaultSerializationAttributes);
								}
								else
								{
									// The cache key is the runtime type alone, so the member set
									// chosen on a type's first serialization, default attributes
									// included, is reused by later calls.
									if (!cachedMemberInfos.TryGetValue(obj.GetType(), out ReadOnlyCollection<KeyValuePair<MemberInfo, byte[]>> serializedMembers))
									{
										List<KeyValuePair<MemberInfo, byte[]>> fields = new List<KeyValuePair<MemberInfo, byte[]>>();
										for (Type current = obj.GetType(); current != null; current = current.BaseType)
										{
											bool assemblyTypeWritten = false;
											// Levels are walked from the runtime type up to
											// object, and inherit true lets a base class's
											// attribute apply to derived levels.
											object[] customAttributes = current.GetCustomAttributes(typeof(SerializationAttributeAttribute), true);
											if (customAttributes.Length == 0 && defaultSerializationAttributes != null)
											{
												customAttributes = new object[defaultSerializationAttributes.Length];
												for (int i = 0; i < defaultSerializationAttributes.Length; i++)
													customAttributes[i] = new SerializationAttributeAttribute(defaultSerializationAttributes[i]);
											}
											// When a level has attributes, of its own or from
											// defaultSerializationAttributes, public and
											// non-public instance members are scanned but only
											// those carrying one of them are kept. Without any,
											// every public field and read-write property is kept.
											foreach (BindingFlags visibility in customAttributes.Length > 0
												? new BindingFlags[] { BindingFlags.Public, BindingFlags.NonPublic }
												: new BindingFlags[] { BindingFlags.Public })
											{
												MemberInfo[] declaredMembers = current.FindMembers(MemberTypes.Field | MemberTypes.Property, BindingFlags.Instance | BindingFlags.DeclaredOnly | visibility, null, null);
												foreach (MemberInfo member in declaredMembers)
													if (!(member is PropertyInfo property) || property.CanRead && property.CanWrite)
													{
														bool skip = customAttributes.Length > 0;
														if (skip)
															foreach (SerializationAttributeAttribute attribute in customAttributes)
																if (attribute.SerializationAttribute != null && member.GetCustomAttributes(attribute.SerializationAttribute, false).Length > 0)
																{
																	skip = false;
																	break;
																}

														if (!skip)
														{
															MemoryStream bytes = new MemoryStream();
															MemberInfo[] runtimeMembers = obj.GetType().GetMember(member.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
															// A member that the runtime type can't reach by
															// name, such as a private field of a base class, or
															// one whose name resolves first to a read-only
															// property, makes this level write the reference
															// marker and its declaring type once, so the reader
															// switches to that type before looking the name up.
															if (!assemblyTypeWritten && (runtimeMembers.Length == 0 || (runtimeMembers[0] is PropertyInfo runtimeProperty && !runtimeProperty.CanWrite)))
															{
																assemblyTypeWritten = true;
																WriteBytes(bytes, ReferenceMarker);
																WriteBytes(bytes, current.Assembly.FullName);
																WriteBytes(bytes, current.FullName);
															}

															WriteBytes(bytes, member.Name);
															// Each entry's prefix bytes are built once here and
															// replayed on every write.
															fields.Add(new KeyValuePair<MemberInfo, byte[]>(member, bytes.ToArray()));
														}
													}
											}
										}
										serializedMembers = fields.AsReadOnly();
										cachedMemberInfos[obj.GetType()] = serializedMembers;
									}
									foreach (KeyValuePair<MemberInfo, byte[]> entry in serializedMembers)
									{
										MemberInfo member = entry.Key;
										byte[] bytes = entry.Value;
										stream.Write(bytes, 0, bytes.Length);
										object value = member.MemberType == MemberTypes.Field ? ((FieldInfo)member).GetValue(obj) : ((PropertyInfo)member).GetValue(obj, null);
										SerializeObject(stream, value, ids, ref nextId, idProvider, defaultSerializationAttributes);
									}
									// The null marker ends the member list for the reader's loop.
									WriteBytes(stream, NullMarker);
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Every recursion level wraps the failure again, so the inner exceptions trace the
				// path down to the failing value's type.
				throw new SerializationException(new SerializationException().Message + " (Type \"" + (obj == null ? "<null>" : obj.GetType().AssemblyQualifiedName) + "\")", e);
			}
		}

		public object Deserialize(Stream stream)
		{
			return Deserialize(stream, null);
		}
		public object Deserialize(Stream stream, object obj)
		{
			// Keyed by id values, which compare by value, so a boxed int read back matches the one
			// registered earlier.
			Dictionary<object, object> ids = new Dictionary<object, object>();
			return DeserializeObject(stream, ids, IdProvider, Binder, obj);
		}

		private static object DeserializeObject(Stream stream, Dictionary<object, object> ids, Converter<object, object> idProvider, SerializationBinder binder, object fill)
		{
			object o = null;
			string assemblyName = null;
			string typeName = null;
			try
			{
				assemblyName = (string)ReadBytes(stream, typeof(string));
				if (assemblyName == NullMarker)
					o = null;
				else
				{
					object id = null;
					if (assemblyName == ReferenceMarker)
					{
						id = DeserializeObject(stream, ids, idProvider, binder, null);
						try
						{
							// A known id, from the provider or from objects already read, skips
							// the contents just as the writer did. An unknown id means contents
							// follow, starting with the assembly name read here.
							if (idProvider == null || (o = idProvider(id)) == null)
								if (!ids.TryGetValue(id, out o))
									assemblyName = (string)ReadBytes(stream, typeof(string));
						}
						catch (DeserializationException ex) { o = ex; }
					}
					if (o == null)
					{
						typeName = (string)ReadBytes(stream, typeof(string));
						Type type = LoadType(binder, assemblyName, typeName);
						if (type == typeof(string))
							o = ReadBytes(stream, typeof(string));
						else if (type == typeof(byte[]))
						{
							// Byte arrays are reference types, so the writer gave them an id and
							// they are registered; strings never get one.
							o = ReadBytes(stream, typeof(byte[]));
							if (id != null)
								ids.Add(id, o);
						}
						else if (!type.IsValueType || (o = ReadBytes(stream, type)) == null)
						{
							// Only the outermost call receives fill, so Deserialize(stream, obj)
							// populates obj's members in place while nested values are created.
							o = fill;
							// An array's length comes first, as it is needed to create it.
							int count = type.IsArray ? (int)ReadBytes(stream, typeof(int)) : 0;
							if (o == null)
								o = type.IsArray ? Array.CreateInstance(type.GetElementType(), count) : Activator.CreateInstance(type, true);

							// Registered before its contents are read, so a reference back to this
							// object from inside them resolves to it.
							if (id != null)
								ids.Add(id, o);

							if (o is IList list)
							{
								if (!type.IsArray)
									count = (int)ReadBytes(stream, typeof(int));
								for (int i = 0; i < count; i++)
									if (type.IsArray)
										list[i] = DeserializeObject(stream, ids, idProvider, binder, null);
									else
										list.Add(DeserializeObject(stream, ids, idProvider, binder, null));
							}
							else
							{
								string name = (string)ReadBytes(stream, typeof(string));
								while (name != NullMarker)
								{
									// The reference marker switches the lookup type to the
									// declaring type the writer named, and that type stays in
									// effect for the following members.
									if (name == ReferenceMarker)
									{
										assemblyName = (string)ReadBytes(stream, typeof(string));
										typeName = (string)ReadBytes(stream, typeof(string));
										type = LoadType(binder, assemblyName, typeName);
										name = (string)ReadBytes(stream, typeof(string));
									}
									MemberInfo member = type.GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
									object value = DeserializeObject(stream, ids, idProvider, binder, null);
									// A member whose value failed to resolve, or whose type
									// doesn't accept it, keeps its current value.
									if (!(value is DeserializationException))
										try
										{
											if (member.MemberType == MemberTypes.Field)
												((FieldInfo)member).SetValue(o, value);
											else
												((PropertyInfo)member).SetValue(o, value, null);
										}
										catch (ArgumentException e) { }
									name = (string)ReadBytes(stream, typeof(string));
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new SerializationException(new SerializationException().Message + " (Type \"" + (string.IsNullOrEmpty(typeName) ? "<Unknown Type>" : typeName) + ", " + (string.IsNullOrEmpty(assemblyName) ? "<Unknown Assembly>" : assemblyName) + "\")", e);
			}
			return o;
		}

		/// <summary>
		/// Resolves a type named in the stream: through the binder when one is set, which refuses a
		/// type by answering null; otherwise any loadable type, and an unknown name throws.
		/// </summary>
		private static Type LoadType(SerializationBinder binder, string assemblyName, string typeName)
		{
			if (binder == null)
				return Assembly.Load(assemblyName).GetType(typeName, true);
			Type type = binder.BindToType(assemblyName, typeName);
			if (type == null)
				throw new SerializationException();
			return type;
		}

		/// <summary>
		/// Writes byte arrays and strings with a four-byte length prefix, so "ab" becomes length 2
		/// followed by two bytes, and writes the supported primitives, decimal and DateTime raw.
		/// Returns false and writes nothing for any other type.
		/// </summary>
		private static bool WriteBytes(Stream stream, object obj)
		{
			byte[] bytes = null;
			if (obj is byte[])
			{
				bytes = (byte[])obj;
				byte[] length = BitConverter.GetBytes(bytes.Length);
				stream.Write(length, 0, length.Length);
			}
			if (obj is string)
			{
				bytes = Encoding.UTF8.GetBytes((string)obj);
				byte[] length = BitConverter.GetBytes(bytes.Length);
				stream.Write(length, 0, length.Length);
			}
			// Enums are written as their underlying integer, so the reader must see the same
			// underlying type.
			if (obj is Enum)
				obj = Convert.ChangeType(obj, Enum.GetUnderlyingType(obj.GetType()), CultureInfo.InvariantCulture);

			if (obj.GetType() == typeof(bool))
				bytes = BitConverter.GetBytes((bool)obj);
			if (obj.GetType() == typeof(byte))
				bytes = new byte[1]{ (byte)obj };
			if (obj.GetType() == typeof(char))
				bytes = BitConverter.GetBytes((char)obj);
			if (obj.GetType() == typeof(double))
				bytes = BitConverter.GetBytes((double)obj);
			if (obj.GetType() == typeof(short))
				bytes = BitConverter.GetBytes((short)obj);
			if (obj.GetType() == typeof(int))
				bytes = BitConverter.GetBytes((int)obj);
			if (obj.GetType() == typeof(long))
				bytes = BitConverter.GetBytes((long)obj);
			if (obj.GetType() == typeof(float))
				bytes = BitConverter.GetBytes((float)obj);
			if (obj.GetType() == typeof(ushort))
				bytes = BitConverter.GetBytes((ushort)obj);
			if (obj.GetType() == typeof(uint))
				bytes = BitConverter.GetBytes((uint)obj);
			if (obj.GetType() == typeof(ulong))
				bytes = BitConverter.GetBytes((ulong)obj);
			if (obj.GetType() == typeof(sbyte))
				bytes = new byte[1]{ (byte)(sbyte)obj };
			// decimal.GetBits yields four ints, copied as 16 bytes.
			if (obj.GetType() == typeof(decimal))
			{
				bytes = new byte[16];
				Buffer.BlockCopy(decimal.GetBits((decimal)obj), 0, bytes, 0, bytes.Length);
			}
			// ToBinary keeps the Kind along with the ticks in one long.
			if (obj.GetType() == typeof(DateTime))
				bytes = BitConverter.GetBytes(((DateTime)obj).ToBinary());

			if (bytes != null)
				stream.Write(bytes, 0, bytes.Length);

			return bytes != null;
		}

		/// <summary>
		/// Mirrors WriteBytes and reads the same sizes. Returns null for any type it doesn't
		/// handle, which DeserializeObject relies on to choose member reading.
		/// </summary>
		private static object ReadBytes(Stream stream, Type type)
		{
			byte[] bytes = null;
			object value = null;
			Type enumType = null;
			if (type == typeof(byte[]))
			{
				bytes = new byte[4];
				// ReadExactly throws if the stream ends first, and DeserializeObject reports that
				// as a SerializationException.
				stream.ReadExactly(bytes, 0, bytes.Length);
				bytes = new byte[BitConverter.ToInt32(bytes, 0)];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = bytes;
			}
			if (type == typeof(string))
			{
				bytes = new byte[4];
				stream.ReadExactly(bytes, 0, bytes.Length);
				bytes = new byte[BitConverter.ToInt32(bytes, 0)];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
			// Enums are read as their underlying type and converted back at the end.
			if (type.IsEnum)
			{
				enumType = type;
				type = Enum.GetUnderlyingType(type);
			}

			if (type == typeof(bool))
			{
				bytes = new byte[1];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToBoolean(bytes, 0);
			}
			if (type == typeof(byte))
			{
				bytes = new byte[1];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = bytes[0];
			}
			if (type == typeof(char))
			{
				bytes = new byte[2];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToChar(bytes, 0);
			}
			if (type == typeof(double))
			{
				bytes = new byte[8];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToDouble(bytes, 0);
			}
			if (type == typeof(short))
			{
				bytes = new byte[2];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToInt16(bytes, 0);
			}
			if (type == typeof(int))
			{
				bytes = new byte[4];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToInt32(bytes, 0);
			}
			if (type == typeof(long))
			{
				bytes = new byte[8];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToInt64(bytes, 0);
			}
			if (type == typeof(float))
			{
				bytes = new byte[4];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToSingle(bytes, 0);
			}
			if (type == typeof(ushort))
			{
				bytes = new byte[2];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToUInt16(bytes, 0);
			}
			if (type == typeof(uint))
			{
				bytes = new byte[4];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToUInt32(bytes, 0);
			}
			if (type == typeof(ulong))
			{
				bytes = new byte[8];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = BitConverter.ToUInt64(bytes, 0);
			}
			if (type == typeof(sbyte))
			{
				bytes = new byte[1];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = (sbyte)bytes[0];
			}
			if (type == typeof(decimal))
			{
				bytes = new byte[16];
				stream.ReadExactly(bytes, 0, bytes.Length);
				int[] bits = new int[4];
				// Copies the 16 bytes back into the four ints that the decimal constructor takes.
				Buffer.BlockCopy(bytes, 0, bits, 0, bytes.Length);
				value = new decimal(bits);
			}
			if (type == typeof(DateTime))
			{
				bytes = new byte[8];
				stream.ReadExactly(bytes, 0, bytes.Length);
				value = DateTime.FromBinary(BitConverter.ToInt64(bytes, 0));
			}

			if (enumType != null)
				value = Enum.ToObject(enumType, value);

			return value;
		}
	}
}
