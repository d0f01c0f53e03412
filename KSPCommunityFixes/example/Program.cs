// Example: a mod that depends on KSPCommunityFixes. It reads and writes its fields' values with
// FieldData, as its persistence code would, and finds a part's modules by an interface.
using System;
using System.Collections.Generic;
using System.Reflection;
using KSPCommunityFixes;
using KSPCommunityFixes.Modding;
using UnityEngine;

namespace Example
{
    public enum Mode { Off, Low, High }

    /// <summary>
    /// One field of each kind that the loop in Main classifies: int, float, bool, string, enum,
    /// Vector3 and a generic list. The tests expect List&lt;int&gt; to come back as
    /// DataType.Unsupported.
    /// </summary>
    public sealed class Settings
    {
        public int count;
        public float ratio;
        public bool enabled;
        public string label;
        public Mode mode;
        public Vector3 offset;
        public List<int> ids;
    }

    public interface IFuelSource { }

    public class FuelTank : PartModule, IFuelSource { }

    public class Battery : FuelTank { }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                // IndexOf gives -1 when there is no '=' and 0 for an empty name such as "=5". Both
                // cases print the usage and exit with code 2 before any field is read.
                if (equals <= 0) { Console.WriteLine("usage: field=text ... (fields: count ratio enabled label mode offset ids)"); return 2; }
                // A name given twice keeps its last text, because the indexer overwrites the
                // earlier one.
                texts[arg.Substring(0, equals)] = arg.Substring(equals + 1);
            }

            foreach (FieldInfo field in typeof(Settings).GetFields())
            {
                // A field not named on the command line leaves text null, and that null is still
                // passed to ReadValue. Removing each matched name leaves only the unknown names
                // for the loop that follows.
                texts.TryGetValue(field.Name, out string text);
                texts.Remove(field.Name);
                DataType dataType = FieldData.ValueDataType(field.FieldType);
                object value = FieldData.ReadValue(text, dataType, field.FieldType);
                string written = FieldData.WriteValue(value, dataType);
                Console.WriteLine(field.Name + " (" + field.FieldType.Name + "): " + dataType + ", text " + Show(text) + ", read " + Show(value) + ", writes " + Show(written));
            }
            foreach (string unknown in texts.Keys) Console.WriteLine("no field " + unknown);

            Part part = new Part();
            // FuelTank implements IFuelSource and Battery inherits it, while the reaction wheel
            // and the plain PartModule do not.
            part.Modules.AddRange(new PartModule[] { new FuelTank(), new ModuleReactionWheel(), new Battery(), new PartModule() });
            Console.WriteLine("part modules: " + string.Join(", ", part.Modules.ConvertAll(module => module.GetType().Name)));
            Console.WriteLine("fuel sources: " + string.Join(", ", part.FindModulesImplementingReadOnly<IFuelSource>().ConvertAll(module => module.GetType().Name)));
            // Called on a null Part; the tests expect an empty list here rather than an exception.
            Console.WriteLine("fuel sources on no part: " + ((Part)null).FindModulesImplementingReadOnly<IFuelSource>().Count);
            return 0;
        }

        private static string Show(object value)
        {
            // Quoting keeps an empty string visible as '' and distinct from null.
            return value == null ? "(null)" : "'" + value + "'";
        }
    }
}
