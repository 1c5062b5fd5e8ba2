// Stand-in for the Unity engine (not rebuilt): Instantiate's copy of an object tree. Serialized
// fields are copied and references inside the copied tree point at the copies, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(original, map, pairs, true);
			root.name = original.name + "(Clone)";
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			if (parent != null) root.transform.SetParent(parent, false);
			// The copy is built inactive so that Awake and OnEnable run once it is whole.
			if (original.activeSelfFlag) root.SetActive(true);
			return root;
		}

		private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, bool isRoot)
		{
			var go = new GameObject(src.name, src.placeholder);
			go.activeSelfFlag = isRoot ? false : src.activeSelfFlag;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			CopyTransform(src.transform, go.transform);
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObjectRef = go;
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map, pairs, false);
				childCopy.transform.parentRef = go.transform;
				go.transform.children.Add(childCopy.transform);
			}
			return go;
		}

		private static void CopyTransform(Transform from, Transform to)
		{
			to.localPosition = from.localPosition;
			to.localScale = from.localScale;
			to.localRotation = from.localRotation;
			if (from is RectTransform a && to is RectTransform b)
			{
				b.sizeDelta = a.sizeDelta;
				b.pivot = a.pivot;
				b.anchorMin = a.anchorMin;
				b.anchorMax = a.anchorMax;
				b.offsetMin = a.offsetMin;
				b.offsetMax = a.offsetMax;
			}
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to).enabledFlag = fb.enabledFlag;
			foreach (FieldInfo f in Engine.SerializedFields(from.GetType()))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				object value = f.GetValue(from);
				// Unity copies the persistent listeners that an event holds from the inspector.
				// This stub gives the copy an event with none.
				if (value is Events.UnityEventBase)
				{
					// Listeners added at run time are not copied; the copy gets an event of its own.
					if (f.GetValue(to) == null) f.SetValue(to, Activator.CreateInstance(value.GetType()));
					continue;
				}
				f.SetValue(to, CopyValue(value, f.FieldType, map));
			}
		}

		private static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), arr.GetType().GetElementType(), map), i);
				return copy;
			}
			Type vt = value.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)value) list.Add(CopyValue(item, vt.GetGenericArguments()[0], map));
				return list;
			}
			// An instance of a serializable class is returned as is, so the original and the copy
			// share it. Unity's Instantiate gives the copy its own instance.
			return value;
		}
	}
}
