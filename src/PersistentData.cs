using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Attach this component to ONLY gameobjects tagged EditorOnly.<br/><br/>
/// It got marked as Serializable, so any new values will be retrieved either on Awake or OnValidate automatically.<br/><br/>
/// It will automatically load all data if inspector values are different.<br/>
/// It will automatically save all data if inspector values are different.<br/><br/>
/// Example:<br/>
/// <c>
/// void OnValidate()
/// {
///		PersistentData.Save(this);<br/>
/// }<br/><br/>
///
/// void Awake()<br/>
/// {<br/>
///		PersistentData.Load(this);<br/>
/// }
/// </c>
/// </summary>
public class PersistentData : MonoBehaviour
{
	private static GameObject _holder;
	private string className;
	private byte[] data;
	private static readonly HierarchicBinaryFormatter Formatter = new HierarchicBinaryFormatter();

	/// <summary>
	/// Finds or creates the hidden holder object tagged EditorOnly, then keeps one PersistentData
	/// component per saved type, keyed by "PersistentData" plus that type's full name.
	/// </summary>
	public static void Save(object o)
	{
		if (_holder == null)
		{
			foreach (GameObject current in GameObject.FindGameObjectsWithTag("EditorOnly"))
				if (current.name == typeof(PersistentData).Name)
				{
					_holder = current;
					break;
				}

			if (_holder == null)
			{
				_holder = new GameObject(typeof(PersistentData).Name);
				// The holder is hidden from the hierarchy, is not saved with the scene and cannot
				// be edited.
				_holder.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
				_holder.tag = "EditorOnly";
			}
		}

		PersistentData persistentData = null;
		foreach (PersistentData stored in _holder.GetComponents<PersistentData>())
		{
			if (stored.className == typeof(PersistentData).Name + o.GetType().FullName)
			{
				persistentData = stored;
				break;
			}
		}

		if (persistentData == null)
		{
			persistentData = _holder.AddComponent<PersistentData>();
			persistentData.className = typeof(PersistentData).Name + o.GetType().FullName;
		}

		using (MemoryStream stream = new MemoryStream())
		{
			// Types without their own SerializationAttributeAttribute write only public members
			// plus non-public members marked SerializeField.
			Formatter.Serialize(stream, o, new Type[] { typeof(SerializeField) });
			persistentData.data = stream.GetBuffer();
		}
	}

	/// <summary>
	/// Does nothing if there is no holder object or no component for this type. Otherwise the
	/// stored bytes fill the given object in place, and any read error leaves it as it was.
	/// </summary>
	public static void Load(object o)
	{
		if (_holder == null)
		{
			foreach (GameObject current in GameObject.FindGameObjectsWithTag("EditorOnly"))
				if (current.name == typeof(PersistentData).Name)
				{
					_holder = current;
					break;
				}
		}

		if (_holder != null)
		{
			foreach (PersistentData stored in _holder.GetComponents<PersistentData>())
			{
				if (stored.className == typeof(PersistentData).Name + o.GetType().FullName)
				{
					try
					{
						using (MemoryStream stream = new MemoryStream(stored.data))
							Formatter.Deserialize(stream, o);
					}
					catch (Exception e) { }
				}
			}
		}
	}
}
