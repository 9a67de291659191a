// Stand-in of the Unity engine: Instantiate's copy of an object or a GameObject hierarchy through the fields Unity serializes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies the way Unity's Instantiate does: each component is made with its constructor (field
	/// initializers run), then the serialized fields are copied (public, or [SerializeField], not
	/// static, readonly or [NonSerialized], of a type Unity serializes), deep-copying lists, arrays and
	/// [Serializable] plain classes and structs, and pointing references to objects inside the copied
	/// hierarchy at their copies. The engine's own components copy all their state.
	/// </summary>
	internal static class Cloner
	{
		private const int MaxDepth = 10;
		private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		private static readonly Dictionary<Type, SerializedField[]> s_FieldCache = new Dictionary<Type, SerializedField[]>();
		private static readonly Dictionary<Type, bool> s_SerializableTypeCache = new Dictionary<Type, bool>();

		/// <summary>A copied field, and whether Unity's serializer rules apply to it (not to the engine's own objects' state).</summary>
		private struct SerializedField
		{
			public FieldInfo field;
			public bool unityRules;
		}

		private sealed class Map : Dictionary<Object, Object>
		{
			public Map() : base(ReferenceEqualityComparer.Instance)
			{
			}
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = Object.GameObjectOf(original);
			if ((object)sourceRoot == null)
			{
				return CloneAsset(original);
			}

			Map map = new Map();
			List<KeyValuePair<GameObject, GameObject>> pairs = new List<KeyValuePair<GameObject, GameObject>>();
			GameObject clone = CloneGameObject(sourceRoot, null, map, pairs);
			clone.m_Name = sourceRoot.m_Name + "(Clone)";
			foreach (KeyValuePair<GameObject, GameObject> pair in pairs)
			{
				for (int i = 0; i < pair.Key.m_Components.Count; i++)
				{
					Component from = pair.Key.m_Components[i];
					Object to;
					if (map.TryGetValue(from, out to) && !(from is Transform))
					{
						CopyComponent(from, (Component)to, map);
					}
				}
			}

			// Place the copy's root: under the parent, and at the requested or the original's pose.
			Transform source = sourceRoot.transform;
			Transform target = clone.transform;
			if ((object)parent != null)
			{
				target.AttachInternal(parent);
				clone.m_Persistent = false;
				if (setPose)
				{
					target.rotation = rotation;
					target.position = position;
				}
				else if (worldPositionStays)
				{
					target.rotation = source.rotation;
					target.localScale = Transform.DivideScale(source.lossyScaleInternal, parent.lossyScaleInternal);
					target.position = source.position;
				}
			}
			else if (setPose)
			{
				target.localRotation = rotation;
				target.localPosition = position;
			}
			else if ((object)source.m_Parent != null)
			{
				target.localRotation = source.rotation;
				target.localPosition = source.position;
			}

			if (clone.activeInHierarchy)
			{
				Engine.Activate(clone);
			}
			Object result;
			return map.TryGetValue(original, out result) ? result : clone;
		}

		private static GameObject CloneGameObject(GameObject source, GameObject parentClone, Map map, List<KeyValuePair<GameObject, GameObject>> pairs)
		{
			GameObject clone = new GameObject(source.m_Name, source.transform is RectTransform);
			clone.m_ActiveSelf = source.m_ActiveSelf;
			clone.layer = source.layer;
			clone.hideFlags = source.hideFlags;
			map[source] = clone;
			pairs.Add(new KeyValuePair<GameObject, GameObject>(source, clone));

			Transform from = source.transform;
			Transform to = clone.transform;
			map[from] = to;
			to.CopyLocalFrom(from);
			if ((object)parentClone != null)
			{
				to.m_Parent = parentClone.transform;
				parentClone.transform.m_Children.Add(to);
			}

			for (int i = 1; i < source.m_Components.Count; i++)
			{
				Component component = source.m_Components[i];
				Component made = Engine.CreateComponent(component.GetType(), clone);
				if ((object)made != null)
				{
					clone.m_Components.Add(made);
					map[component] = made;
				}
			}
			foreach (Transform child in from.m_Children.ToArray())
			{
				CloneGameObject(child.gameObject, clone, map, pairs);
			}
			return clone;
		}

		/// <summary>A new component's serialized fields as Unity's serializer leaves them: no null string, list, array or serializable class.</summary>
		internal static void FillSerializedDefaults(Component component)
		{
			CopyFields(component, component, component.GetType(), new Map(), 0);
		}

		private static void CopyComponent(Component from, Component to, Map map)
		{
			to.hideFlags = from.hideFlags;
			if (from is Behaviour behaviour)
			{
				((Behaviour)to).m_Enabled = behaviour.m_Enabled;
			}
			CopyFields(from, to, from.GetType(), map, 0);
		}

		/// <summary>Instantiate of an object that is not in a hierarchy (a ScriptableObject, a material...).</summary>
		private static Object CloneAsset(Object original)
		{
			Type type = original.GetType();
			Object clone = (Object)Create(type);
			clone.Register();
			clone.hideFlags = original.hideFlags;
			CopyFields(original, clone, type, new Map(), 0);
			clone.m_Name = original.m_Name + "(Clone)";
			return clone;
		}

		private static object Create(Type type)
		{
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				return ctor.Invoke(null);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static bool IsCoreType(Type type)
		{
			return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
				|| type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(GameObject) || type == typeof(ScriptableObject);
		}

		private static bool IsEngineType(Type type)
		{
			return type.Assembly == s_EngineAssembly;
		}

		private static void CopyFields(object from, object to, Type type, Map map, int depth)
		{
			foreach (SerializedField serialized in SerializedFields(type))
			{
				FieldInfo field = serialized.field;
				object value = field.GetValue(from);
				field.SetValue(to, CopyValue(value, field.FieldType, map, depth, serialized.unityRules));
			}
		}

		/// <summary>The fields copied for a type, its base classes included, down to the engine's core classes.</summary>
		private static SerializedField[] SerializedFields(Type type)
		{
			SerializedField[] fields;
			if (s_FieldCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<SerializedField> list = new List<SerializedField>();
			for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
			{
				bool engineObject = IsEngineType(t) && typeof(Object).IsAssignableFrom(t);
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsLiteral)
					{
						continue;
					}
					if (engineObject)
					{
						// The engine's own objects keep their state in private fields: all of it is copied, but not delegates.
						if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
						{
							list.Add(new SerializedField { field = field, unityRules = false });
						}
						continue;
					}
					if (field.IsInitOnly)
					{
						continue;
					}
					if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
					{
						continue;
					}
					if (IsSerializableFieldType(field.FieldType))
					{
						list.Add(new SerializedField { field = field, unityRules = true });
					}
				}
			}
			fields = list.ToArray();
			s_FieldCache[type] = fields;
			return fields;
		}

		private static bool IsListType(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>Whether Unity serializes a field of this type.</summary>
		private static bool IsSerializableFieldType(Type type)
		{
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				return type.GetArrayRank() == 1 && !element.IsArray && !IsListType(element) && IsSerializableElementType(element);
			}
			if (IsListType(type))
			{
				Type element = type.GetGenericArguments()[0];
				return !element.IsArray && !IsListType(element) && IsSerializableElementType(element);
			}
			return IsSerializableElementType(type);
		}

		private static bool IsSerializableElementType(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			return IsSerializableCustomType(type);
		}

		/// <summary>A [Serializable] class or struct of the game (or the engine's serializable helpers and structs).</summary>
		private static bool IsSerializableCustomType(Type type)
		{
			bool result;
			if (s_SerializableTypeCache.TryGetValue(type, out result))
			{
				return result;
			}
			if (type.Assembly == typeof(object).Assembly || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)
				|| type.IsPointer || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)))
			{
				result = false;
			}
			else if (type.IsValueType && IsEngineType(type))
			{
				result = true;
			}
			else
			{
				result = type.IsDefined(typeof(SerializableAttribute), false);
			}
			s_SerializableTypeCache[type] = result;
			return result;
		}

		/// <summary>
		/// The copy of a field's value. Under Unity's rules (game fields) a null string, list, array or
		/// serializable class comes out empty, as Unity's serializer writes it.
		/// </summary>
		private static object CopyValue(object value, Type declaredType, Map map, int depth, bool unityRules)
		{
			if (value == null)
			{
				if (!unityRules || depth >= MaxDepth)
				{
					return null;
				}
				if (declaredType == typeof(string))
				{
					return string.Empty;
				}
				if (declaredType.IsArray)
				{
					return Array.CreateInstance(declaredType.GetElementType(), 0);
				}
				if (IsListType(declaredType))
				{
					return Activator.CreateInstance(declaredType);
				}
				if (!declaredType.IsValueType && !typeof(Object).IsAssignableFrom(declaredType) && IsSerializableCustomType(declaredType))
				{
					object made = Create(declaredType);
					CopyFields(made, made, declaredType, map, depth + 1);
					return made;
				}
				return null;
			}

			Object unityObject = value as Object;
			if ((object)unityObject != null)
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
			}

			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
			{
				return value;
			}
			if (depth >= MaxDepth)
			{
				// Past the depth limit, a field of one of the engine's own objects gets the very
				// same collection or object as the original, so the original and the copy share
				// it. In Unity, a copied built-in component holds state of its own.
				return unityRules ? null : value;
			}
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				Array source = (Array)value;
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1, unityRules), i);
				}
				return copy;
			}
			if (IsListType(type))
			{
				IList source = (IList)value;
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type, source.Count);
				foreach (object item in source)
				{
					copy.Add(CopyValue(item, element, map, depth + 1, unityRules));
				}
				return copy;
			}
			if (!unityRules && type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				IDictionary source = (IDictionary)value;
				Type[] args = type.GetGenericArguments();
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in source)
				{
					copy[CopyValue(entry.Key, args[0], map, depth + 1, false)] = CopyValue(entry.Value, args[1], map, depth + 1, false);
				}
				return copy;
			}
			if (!unityRules && type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(HashSet<>)))
			{
				Type element = type.GetGenericArguments()[0];
				object copy = Activator.CreateInstance(type);
				MethodInfo add = type.GetMethod("Add");
				foreach (object item in (IEnumerable)value)
				{
					add.Invoke(copy, new[] { CopyValue(item, element, map, depth + 1, false) });
				}
				return copy;
			}
			if (type.IsValueType)
			{
				if (IsEngineType(type) || !IsSerializableCustomType(type))
				{
					return value;
				}
				object copy = Activator.CreateInstance(type);
				CopyFields(value, copy, type, map, depth + 1);
				return copy;
			}
			if (IsSerializableCustomType(type) || (!unityRules && HasSerializableBase(type)))
			{
				// Unity writes a plain class as its declared type.
				Type made = unityRules && declaredType.IsAssignableFrom(type) && !declaredType.IsAbstract && IsSerializableCustomType(declaredType) ? declaredType : type;
				object copy = Create(made);
				CopyFields(value, copy, made, map, depth + 1);
				return copy;
			}
			// In a field of one of the engine's own objects, a value of any class not handled
			// above (a queue, for one) is handed to the copy as it is, so the original and the
			// copy share it. In Unity, a copied built-in component keeps its own state.
			return unityRules ? null : value;
		}

		private static bool HasSerializableBase(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (IsEngineType(t) && t.IsDefined(typeof(SerializableAttribute), false))
				{
					return true;
				}
			}
			return false;
		}
	}
}
