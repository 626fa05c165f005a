using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

/// <summary>
/// The Player booted as the program starts it, in a load context of its own so that each boot has
/// fresh engine and script statics. Objects inside it are reached through dynamic.
/// </summary>
public class Booted
{
    public readonly dynamic Player;
    readonly StringWriter output = new StringWriter();
    readonly Isolated context = new Isolated();

    public Booted(params string[] args)
    {
        Assembly player = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        Player = Activator.CreateInstance(player.GetType("Player"), args, output);
        Player.Boot();
    }

    public string Output
    {
        get { return output.ToString(); }
    }

    /// <summary>
    /// Runs typed commands, one a line, and returns what they printed.
    /// </summary>
    public string Run(string commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string line in commands.Split('\n'))
        {
            Player.Execute(line);
        }
        return Output.Substring(start);
    }

    public Type Type(string name)
    {
        foreach (string assembly in new[] { "Assembly-CSharp", "UnityEngine", "Player" })
        {
            Type type = context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name);
            if (type != null) return type;
        }
        throw new ArgumentException(name);
    }

    /// <summary>
    /// A static field or property, e.g. Static("AppManager", "Ins").
    /// </summary>
    public dynamic Static(string type, string member)
    {
        Type t = Type(type);
        FieldInfo field = t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
        return field != null ? field.GetValue(null) : t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    public dynamic Call(string type, string method, params object[] args)
    {
        return Type(type).InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, null, args);
    }

    /// <summary>
    /// The active GameObject with that name (GameObject.Find).
    /// </summary>
    public dynamic Find(string name)
    {
        return Call("UnityEngine.GameObject", "Find", name);
    }

    class Isolated : AssemblyLoadContext
    {
        public Isolated() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) && !name.Name.StartsWith("xunit") ? LoadFromAssemblyPath(path) : null;
        }
    }
}
