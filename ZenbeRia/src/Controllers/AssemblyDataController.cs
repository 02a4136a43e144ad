/*
 * Builds the shared list of model assemblies whose main part is a beam, giving each a GUID, a
 * display name and a grouping label. The label comes either from the assembly's phase or from a
 * named property. Initialize runs the scan on a thread-pool thread, while every change to the
 * collection is marshalled to the main form's dispatcher. Other methods look up or select an
 * assembly by the GUID string stored in that list.
 */
using ZenbeRia.Models;
using FileLogger;
using Tekla.Structures;
using Tekla.Structures.Model;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ZenbeRia.Controllers
{
    internal class AssemblyDataController
    {
        internal static ObservableCollection<AssemblyData> assemblies { get; set; } = new ObservableCollection<AssemblyData>();
        internal static async Task Initialize()
        {
            await Task.Run(() =>
            {
                PopulateAssemblies(SettingsController.psSettings.customGrouping, SettingsController.psSettings.customParameter);
            });
        }

        internal static void PopulateAssemblies(bool customGrouping, string customParameter)
        {
            Program.mainForm.Dispatcher.Invoke(() =>
            {
                assemblies.Clear();
            });

            // Assembly resolves to Tekla.Structures.Model.Assembly here, so the selector returns
            // only model assemblies. System.Reflection is not imported, which is why PropertyInfo
            // is spelled out in full below.
            Type[] types = new System.Type[1];
            types.SetValue(typeof(Assembly), 0);

            ModelObjectEnumerator myEnum = Program.model.GetModelObjectSelector().GetAllObjectsWithType(types);

            // The enumeration and all Add calls happen inside one Invoke, so the scan itself runs
            // on the UI thread.
            Program.mainForm.Dispatcher.Invoke(() =>
            {
                Phase phase = null;
                foreach (ModelObject modelObject in myEnum)
                {
                    // Reset for each assembly so that a phase from the previous item is never
                    // reused.
                    phase = null;

                    try
                    {
                        Assembly assembly = (Assembly)modelObject;
                        ModelObject mp = assembly.GetMainPart();
                        if (mp is Beam)
                        {
                            assembly.GetPhase(out phase);
                            assemblies.Add(new AssemblyData
                            {
                                Selected = false,
                                AssemblyId = assembly.Identifier.GUID.ToString(),
                                AssemblyName = GetAssemblyName(assembly),
                                AssemblyLevel = customGrouping ? GetCustomParameter(assembly, customParameter) : phase.PhaseName
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including a null phase when phase grouping is used, is
                        // logged; only that assembly is left out and the loop goes on.
                        TraceLog.Error("Error in PopulateAssemblies: " + ex.Message, ex);
                    }
                }
            });
        }

        /// <summary>
        /// Joins the name, numbering prefix and start number with spaces; for example, name BEAM,
        /// prefix B and start 1 give "BEAM B 1".
        /// </summary>
        internal static string GetAssemblyName(Assembly assembly)
        {
            return string.Format("{0} {1} {2}", assembly.Name, assembly.AssemblyNumber.Prefix, assembly.AssemblyNumber.StartNumber);
        }

        /// <summary>
        /// Looks up customParameter as a public property name, matched case-sensitively, on the
        /// assembly's runtime type. If it is missing, null or empty there, each child is tried in
        /// enumeration order and the first non-empty value wins; otherwise an empty string is
        /// returned.
        /// </summary>
        private static string GetCustomParameter(Assembly ai, string customParameter)
        {
            Type type;
            System.Reflection.PropertyInfo piInstance;

            type = ai.GetType();
            piInstance = type.GetProperty(customParameter);
            object customPropertyValue = null;

            if (piInstance != null)
            {
                customPropertyValue = piInstance.GetValue(ai, null);
            }

            if (customPropertyValue != null && !string.IsNullOrEmpty(customPropertyValue.ToString()))
            {
                return customPropertyValue.ToString();
            }

            ModelObjectEnumerator myChildren = ai.GetChildren();
            foreach (ModelObject modelObject in myChildren)
            {
                type = modelObject.GetType();
                piInstance = type.GetProperty(customParameter);
                customPropertyValue = null;

                if (piInstance != null)
                {
                    customPropertyValue = piInstance.GetValue(modelObject, null);
                }

                if (customPropertyValue != null && !string.IsNullOrEmpty(customPropertyValue.ToString()))
                {
                    return customPropertyValue.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Selects, in the model UI, the assembly with the given GUID string.
        /// </summary>
        internal static void SetSelection(string assemblyId)
        {
            Identifier identifier = new Identifier(assemblyId);
            Assembly assem = Program.model.SelectModelObject(identifier) as Assembly;
            ArrayList tempArray = new ArrayList();
            tempArray.Add(assem);
            Tekla.Structures.Model.UI.ModelObjectSelector m = new Tekla.Structures.Model.UI.ModelObjectSelector();
            m.Select(tempArray);
        }

        /// <summary>
        /// Returns null when the identifier does not resolve to an Assembly, since the as-cast
        /// yields null for any other object type.
        /// </summary>
        internal static Assembly GetAssembly(string assemblyId)
        {
            Identifier identifier = new Identifier(assemblyId);
            Assembly assem = Program.model.SelectModelObject(identifier) as Assembly;
            if (assem != null)
            {
                return assem;
            }
            return null;
        }
    }
}
