// Stand-in for the device the player runs on (not rebuilt): the frame loop paced to the wall clock,
// and typed commands read from standard input between frames, in place of a screen and a finger:
//   tree [NAME]          print the active objects (of NAME's subtree) with their texts; a NAME
//                        may end in #N for the Nth object of that name
//   click NAME [ARGS]    press the button or toggle named NAME; else call the script method NAME
//                        that the scene's button would have been bound to; click ITEM METHOD [ARGS]
//                        calls it on the list item named ITEM
//   type NAME TEXT       set the text of the input field named NAME
//   drag NAME ONTO       drag the object named NAME onto the one named ONTO (a card of the hand
//                        onto another), as a finger would: begin, drag, drop, end
//   wait SECONDS         let the game run before the next command
//   quit                 close the player
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Device
	{
		public static void Run(TextReader input)
		{
			var commands = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null) commands.Add(line);
				commands.Add("quit");
			}) { IsBackground = true };
			reader.Start();

			var clock = Stopwatch.StartNew();
			double last = 0, waitUntil = 0;
			while (!Engine.QuitRequested)
			{
				double now = clock.Elapsed.TotalSeconds;
				if (now >= waitUntil && commands.TryTake(out string command))
				{
					float wait = Execute(command);
					waitUntil = now + wait;
				}
				float dt = (float)Math.Min(0.1, now - last);
				last = now;
				Engine.Step(dt);
				Thread.Sleep(16);
			}
			Engine.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Carries out one typed command; returns how long to let the game run before the next.</summary>
		public static float Execute(string command)
		{
			string[] parts = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return 0;
			string rest = parts.Length > 1 ? command.Trim().Substring(parts[0].Length).Trim() : "";
			switch (parts[0])
			{
				case "tree": Console.Write(Tree(parts.Length > 1 ? parts[1] : null)); return 0;
				case "click": Click(parts.Length > 1 ? parts[1] : "", parts.Skip(2).ToArray()); return 0;
				case "type":
					{
						string name = parts.Length > 1 ? parts[1] : "";
						Type(name, rest.Length > name.Length ? rest.Substring(name.Length).Trim() : "");
						return 0;
					}
				case "drag": Drag(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : ""); return 0;
				case "wait": return parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? s : 1f;
				case "quit": Application.Quit(); return 0;
				default: Console.WriteLine("[device] commands: tree [NAME] | click NAME [ARGS] | type NAME TEXT | drag NAME ONTO | wait SECONDS | quit"); return 0;
			}
		}

		// NAME is the newest active object of that name; NAME#N the Nth of them, in the tree's order.
		private static GameObject FindActive(string name, Func<GameObject, bool> filter = null)
		{
			int hash = name.LastIndexOf('#');
			int nth = hash > 0 && int.TryParse(name.Substring(hash + 1), out int n) ? n : 0;
			if (nth > 0) name = name.Substring(0, hash);
			var found = Engine.AllObjects().Where(g => g.name == name && g.activeInHierarchy && (filter == null || filter(g))).ToList();
			if (nth > 0) return nth <= found.Count ? found[nth - 1] : null;
			return found.LastOrDefault();
		}

		public static bool Click(string name, params string[] args)
		{
			GameObject go = FindActive(name, g => g.GetComponents<IPointerClickHandler>().Length > 0);
			if (go != null)
			{
				foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
					Guard(() => h.OnPointerClick(new PointerEventData()));
				return true;
			}
			// An item of a list: the method its button would call, on that object.
			GameObject item = FindActive(name);
			if (item != null && args.Length > 0 && CallBound(new[] { item }, args[0], args.Skip(1).ToArray())) return true;
			if (CallBound(Engine.AllObjects().Reverse().Where(x => x.activeInHierarchy), name, args)) return true;
			Console.WriteLine("[device] nothing to click named " + name);
			return false;
		}

		// Calls the public method a scene's button would be bound to, on the newest object that has it.
		private static bool CallBound(System.Collections.Generic.IEnumerable<GameObject> objects, string name, string[] args)
		{
			foreach (GameObject g in objects)
				foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
				{
					MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
					if (m == null) continue;
					object[] values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
					Guard(() => m.Invoke(mb, values));
					return true;
				}
			return false;
		}

		// The pointer events the event system sends a finger that drags one object onto another: the
		// drag begins and moves over the other, which gets the drop, and the drag ends.
		public static void Drag(string name, string onto)
		{
			GameObject go = FindActive(name, g => g.GetComponents<IDragHandler>().Length > 0);
			GameObject target = FindActive(onto);
			if (go == null || target == null) { Console.WriteLine("[device] nothing to drag named " + name + " onto " + onto); return; }
			var data = new PointerEventData { position = target.transform.position, pointerEnter = target, pointerDrag = go };
			foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>()) Guard(() => h.OnBeginDrag(data));
			foreach (IDragHandler h in go.GetComponents<IDragHandler>()) Guard(() => h.OnDrag(data));
			foreach (IDropHandler h in target.GetComponents<IDropHandler>()) Guard(() => h.OnDrop(data));
			foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>()) Guard(() => h.OnEndDrag(data));
		}

		public static bool Type(string name, string text)
		{
			GameObject go = FindActive(name, g => g.GetComponent<InputField>() != null);
			if (go == null) { Console.WriteLine("[device] no input field named " + name); return false; }
			InputField field = go.GetComponent<InputField>();
			Guard(() => { field.text = text; field.onEndEdit.Invoke(field.text); });
			return true;
		}

		private static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}

		public static string Tree(string under = null)
		{
			var sb = new StringBuilder();
			var roots = Engine.AllObjects().Where(g => g.transform.parent == null && g.activeSelf).ToList();
			if (under != null)
			{
				GameObject top = FindActive(under);
				roots = top == null ? new System.Collections.Generic.List<GameObject>() : new System.Collections.Generic.List<GameObject> { top };
			}
			foreach (var scene in roots.GroupBy(g => g.scene.name))
			{
				sb.Append("scene ").Append(scene.Key).Append('\n');
				foreach (GameObject g in scene) Print(g, 1, sb);
			}
			return sb.ToString();
		}

		private static void Print(GameObject go, int depth, StringBuilder sb)
		{
			if (!go.activeSelf) return;
			if (go.holder)
			{
				foreach (Transform child in go.transform.children.ToArray()) Print(child.gameObject, depth, sb);
				return;
			}
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (Component c in go.GetComponents<Component>())
			{
				switch (c)
				{
					case Text t: if (t.text.Length > 0) sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"'); break;
					case InputField f: sb.Append(" [input \"").Append(f.text).Append("\"]"); break;
					case Toggle tg: sb.Append(tg.isOn ? " [on]" : " [off]"); break;
					case Button _: sb.Append(" [button]"); break;
					case Slider sl: sb.Append(" [slider ").Append(sl.value.ToString(CultureInfo.InvariantCulture)).Append(']'); break;
					case MonoBehaviour mb when mb.GetType().Assembly != typeof(Device).Assembly: sb.Append(" {").Append(mb.GetType().Name).Append('}'); break;
				}
			}
			sb.Append('\n');
			foreach (Transform child in go.transform.children.ToArray()) Print(child.gameObject, depth + 1, sb);
		}
	}
}
