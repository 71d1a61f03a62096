// The start's command reader: one command a line, as a user gives input to the running scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public class Commands
    {
        public const string Help = @"Commands (one a line):
  frames N                 run N frames
  key K                    press and release key K (KeyCode name: Space, Escape, Q, Alpha1, LeftArrow...)
  hold K | release K       key K goes down | up (then one frame)
  mouse X Y                move the mouse to screen point X Y (then one frame)
  click [X Y] [B]          press and release mouse button B (0 left, 1 right, 2 middle) at X Y
  mousedown [B] | mouseup [B]
  axis NAME V              set axis NAME (Horizontal, Vertical, Mouse X, Mouse Y, Mouse ScrollWheel) for one frame
  press NAME               click the button named NAME (or labelled NAME) in the UI
  call T.Method [args]     call a public method of the scene's component of type T, as a button's On Click does
                           (T may be Object:Type to pick the component on a named object)
  set NAME VALUE           set a widget's value (Slider value, InputField text, Toggle isOn) or a field T.field
  focus NAME | blur NAME   give or take an InputField's keyboard focus
  move NAME X Y [Z]        move the named object to X Y Z
  print PATH               print a value: T.member.member... or ObjectName.member...
  where NAME               print where the named object is on the screen (for mouse commands)
  app focus | app blur     the application gains or loses focus
  scene NAME               load a scene
  peer open NAME LEVEL     a second player NAME opens a room for LEVEL (0-based) and waits in it (Photon stand-in)
  peer join NAME           a second player NAME joins this side's room
  peer send KIND ARGS      the second player sends a message made with PeerMessage.Serialize; KIND ARGS:
                             data X Y TIME [SCALEX] | object NAME X Y | action TYPE TEXT | level TYPE [N] | raw HEX
                             (TYPE: an ActionMessageType or LevelMessageType name, e.g. GateOpened, Ready)
  peer leave               the second player leaves
  peer sent                what this side sent since the last 'peer sent' (a run of data messages on one line)
  quit";

        public string Execute(string line)
        {
            string[] w = Split(line);
            if (w.Length == 0 || w[0].StartsWith("#")) return null;
            try
            {
                switch (w[0].ToLowerInvariant())
                {
                    case "help": return Help;
                    case "frames": case "run": Host.RunFrames(w.Length > 1 ? int.Parse(w[1]) : 1); return null;
                    case "key":
                        Host.KeyDown(Key(w[1])); Host.RunFrame();
                        Host.KeyUp(Key(w[1])); Host.RunFrame();
                        return null;
                    case "hold": Host.KeyDown(Key(w[1])); Host.RunFrame(); return null;
                    case "release": Host.KeyUp(Key(w[1])); Host.RunFrame(); return null;
                    case "mouse": Host.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0f)); Host.RunFrame(); return null;
                    case "click":
                        if (w.Length >= 3) { Host.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0f)); Host.RunFrame(); }
                        int b = w.Length == 2 || w.Length == 4 ? int.Parse(w[w.Length - 1]) : 0;
                        Host.MouseButtonDown(b); Host.RunFrame();
                        Host.MouseButtonUp(b); Host.RunFrame();
                        return null;
                    case "mousedown": Host.MouseButtonDown(w.Length > 1 ? int.Parse(w[1]) : 0); Host.RunFrame(); return null;
                    case "mouseup": Host.MouseButtonUp(w.Length > 1 ? int.Parse(w[1]) : 0); Host.RunFrame(); return null;
                    case "axis": Host.SetAxis(w[1], F(w[2])); Host.RunFrame(); return null;
                    case "call": return Call(w[1], w.Skip(2).ToArray());
                    case "press": Press(w[1]); Host.RunFrame(); return null;
                    case "set": Set(w[1], w[2]); Host.RunFrame(); return null;
                    case "focus": Field(w[1]).ActivateInputField(); Host.RunFrame(); return null;
                    case "blur": Field(w[1]).DeactivateInputField(); Host.RunFrame(); return null;
                    case "move":
                        Transform moved = Find(w[1]).transform;
                        moved.position = new Vector3(F(w[2]), F(w[3]), w.Length > 4 ? F(w[4]) : moved.position.z);
                        Host.RunFrame();
                        return null;
                    case "print": return Show(Evaluate(w[1]));
                    case "where": return Show(Camera.main.WorldToScreenPoint(Find(w[1]).transform.position));
                    case "app": Host.SendApplicationFocus(w[1] == "focus"); Host.RunFrame(); return null;
                    case "scene": Host.LoadScene(w[1]); Host.RunFrame(); return null;
                    case "peer": return Peer(w);
                    default: return "Unknown command " + w[0] + ". Type 'help'.";
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is MissingMemberException || e is InvalidOperationException)
            {
                return "Error: " + e.Message;
            }
            catch (Exception e)
            {
                // A script's exception is logged and the game goes on, as in Unity.
                Exception thrown = e is TargetInvocationException t ? t.InnerException : e;
                Host.Exceptions.Add(thrown);
                return "Exception: " + thrown;
            }
        }

        // The second player, played through the Photon stand-in's host side (PhotonHost).
        PhotonPlayer peer;
        int sentShown;

        string Peer(string[] w)
        {
            switch (w[1])
            {
                case "open":
                    peer = PhotonHost.OpenRoom(w[2], new RoomOptions { maxPlayers = 2, customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "l", int.Parse(w[3]) } }, customRoomPropertiesForLobby = new[] { "l" } });
                    break;
                case "join":
                    peer = PhotonHost.JoinPlayer(w[2]);
                    Host.RunFrame();
                    Room room = PhotonNetwork.room;
                    return w[2] + " joined " + room + ", lobby properties: " + string.Join(", ", room.propertiesListedInLobby.Select(k => k + "=" + room.customProperties[k]));
                case "leave": PhotonHost.RemovePlayer(peer); break;
                case "send": PhotonHost.RaiseEvent(peer, 0, w[2] == "raw" ? System.Convert.FromHexString(w[3]) : Message(w.Skip(2).ToArray()).Serialize()); break;
                case "sent":
                    List<string> lines = new List<string>();
                    int data = 0;
                    foreach (PhotonHost.SentEvent e in PhotonHost.SentEvents.Skip(sentShown))
                    {
                        PeerMessage m = PeerMessage.Deserialize((byte[])e.Content);
                        data = m.messageType == PeerMessageType.Data ? data + 1 : 0;
                        if (data > 1) lines[lines.Count - 1] = data + " data messages, the last: " + Describe(m);
                        else lines.Add(Describe(m));
                    }
                    sentShown = PhotonHost.SentEvents.Count;
                    return lines.Count == 0 ? "(nothing)" : string.Join("\n", lines);
                default: return "Unknown command peer " + w[1] + ". Type 'help'.";
            }
            Host.RunFrame();
            return null;
        }

        static PeerMessage Message(string[] a)
        {
            switch (a[0])
            {
                case "data": return new PeerMessage(PeerMessageType.Data) { peerPosition = new Vector3(F(a[1]), F(a[2]), 0f), Time = F(a[3]), peerScaleX = a.Length > 4 ? F(a[4]) : 1f, isPeerGrounded = true };
                case "object": return new PeerMessage(PeerMessageType.Object) { objectMessage = new MovingObjectMessage(a[1], new Vector3(F(a[2]), F(a[3]), 0f)) };
                case "action": return new PeerMessage(PeerMessageType.Action) { actionMessage = new ActionMessage(Code(typeof(ActionMessageType), a[1]), a[2]) };
                case "level": return new PeerMessage(PeerMessageType.Level) { levelMessage = new LevelMessage(Code(typeof(LevelMessageType), a[1]), a.Length > 2 ? byte.Parse(a[2]) : (byte)0) };
                default: throw new ArgumentException("Unknown message kind " + a[0]);
            }
        }

        static byte Code(Type type, string name)
        {
            return (byte)(type.GetField(name) ?? throw new ArgumentException(type.Name + " has no " + name)).GetValue(null);
        }

        // A sent message in the words 'peer send' takes.
        static string Describe(PeerMessage m)
        {
            string Name(Type type, byte code) { return type.GetFields().FirstOrDefault(f => (byte)f.GetValue(null) == code)?.Name ?? code.ToString(); }
            switch (m.messageType)
            {
                case PeerMessageType.Data: return "data " + Show(m.peerPosition.x) + " " + Show(m.peerPosition.y) + " " + Show(m.Time) + " " + Show(m.peerScaleX);
                case PeerMessageType.Object: return "object " + m.objectMessage.Name + " " + Show(m.objectMessage.Position.x) + " " + Show(m.objectMessage.Position.y);
                case PeerMessageType.Action: return "action " + Name(typeof(ActionMessageType), m.actionMessage.messagetype) + " " + m.actionMessage.message;
                default: return "level " + Name(typeof(LevelMessageType), m.levelMessage.messagetype) + " " + m.levelMessage.message;
            }
        }

        static string[] Split(string line)
        {
            // Words, with "quoted text" kept as one word.
            List<string> words = new List<string>();
            string[] parts = line.Trim().Split('"');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 1) words.Add(parts[i]);
                else words.AddRange(parts[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return words.ToArray();
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

        static GameObject Find(string name)
        {
            string[] path = name.Split(new[] { '/' }, 2);
            GameObject g = Host.AllObjects().FirstOrDefault(o => o.name == path[0]);
            if (g != null && path.Length == 2) g = g.transform.Find(path[1])?.gameObject;
            if (g == null) throw new ArgumentException("No object named " + name);
            return g;
        }

        static InputField Field(string name)
        {
            InputField f = Find(name).GetComponent<InputField>();
            if (f == null) throw new ArgumentException(name + " is not an input field");
            return f;
        }

        /// <summary>A component by type name ("Type") or on a named object ("Object:Type").</summary>
        static Component Target(string spec)
        {
            string[] p = spec.Split(':');
            IEnumerable<GameObject> objects = p.Length == 2 ? new[] { Find(p[0]) } : Host.AllObjects();
            string type = p[p.Length - 1];
            Component c = objects.SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(x => x.GetType().Name == type);
            if (c == null) throw new ArgumentException("No component " + spec + " in the scene");
            return c;
        }

        static string Call(string spec, string[] args)
        {
            int dot = spec.LastIndexOf('.');
            Component c = Target(spec.Substring(0, dot));
            string name = spec.Substring(dot + 1);
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            if (m == null) throw new MissingMemberException(c.GetType().Name + " has no public method " + name + " taking " + args.Length + " arguments");
            ParameterInfo[] ps = m.GetParameters();
            object result = m.Invoke(c, args.Select((a, i) => Convert(a, ps[i].ParameterType)).ToArray());
            Host.RunFrame();
            return m.ReturnType == typeof(void) ? null : Show(result);
        }

        static void Press(string name)
        {
            Button b = Host.AllObjects().Select(g => g.GetComponent<Button>())
                .FirstOrDefault(x => x != null && x.gameObject.activeInHierarchy && (x.name == name || x.GetComponentsInChildren<Text>().Any(t => t.text == name)));
            if (b == null) throw new ArgumentException("No active button " + name);
            b.Press();
        }

        static void Set(string name, string value)
        {
            GameObject g = Host.AllObjects().FirstOrDefault(o => o.name == name);
            if (g != null && g.GetComponent<Slider>() != null) g.GetComponent<Slider>().value = F(value);
            else if (g != null && g.GetComponent<InputField>() != null) g.GetComponent<InputField>().text = value;
            else if (g != null && g.GetComponent<Toggle>() != null) g.GetComponent<Toggle>().isOn = bool.Parse(value);
            else
            {
                int dot = name.LastIndexOf('.');
                object owner = Holder(Evaluate(name.Substring(0, dot)), name.Substring(dot + 1));
                MemberInfo member = Member(owner.GetType(), name.Substring(dot + 1));
                if (member is FieldInfo f) f.SetValue(owner, Convert(value, f.FieldType));
                else ((PropertyInfo)member).SetValue(owner, Convert(value, ((PropertyInfo)member).PropertyType));
            }
        }

        static object Evaluate(string path)
        {
            string[] parts = path.Split('.');
            object value;
            GameObject g = Host.AllObjects().FirstOrDefault(o => o.name == parts[0]);
            if (parts[0].Contains(":") || g == null) value = Target(parts[0]);
            else value = g;
            foreach (string part in parts.Skip(1))
            {
                if (value == null) throw new ArgumentException(path + ": null before " + part);
                value = Holder(value, part);
                MemberInfo member = Member(value.GetType(), part);
                value = member is FieldInfo f ? f.GetValue(value) : ((PropertyInfo)member).GetValue(value);
            }
            return value;
        }

        static MemberInfo Find(Type type, string name)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetField(name, all) ?? t.GetProperty(name, all);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>On an object, a member it lacks is looked up on its components.</summary>
        static object Holder(object value, string member)
        {
            if (value is GameObject go && Find(go.GetType(), member) == null)
                return go.GetComponents<Component>().FirstOrDefault(c => Find(c.GetType(), member) != null) ?? value;
            return value;
        }

        static MemberInfo Member(Type type, string name)
        {
            return Find(type, name) ?? throw new MissingMemberException(type.Name + " has no member " + name);
        }

        static object Convert(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(Vector3)) { float[] v = s.Split(',').Select(F).ToArray(); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f); }
            if (t == typeof(Vector2)) { float[] v = s.Split(',').Select(F).ToArray(); return new Vector2(v[0], v[1]); }
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        static string Show(object v)
        {
            if (v is UnityEngine.Object o && o == null) return "null";
            if (v is float f) return f.ToString(CultureInfo.InvariantCulture);
            if (v is System.Collections.IEnumerable e && !(v is string) && !(v is Transform))
                return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
            return v == null ? "null" : System.Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
