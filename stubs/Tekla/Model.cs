// Stand-in for the Tekla Structures Open API (Tekla.Structures.Model): every Model sees one in-memory
// model, built in code the way Open API clients build one. Not Tekla's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public class Model
    {
        internal static readonly List<ModelObject> Objects = new List<ModelObject>();
        private static readonly ModelInfo info = new ModelInfo();
        private static readonly ProjectInfo projectInfo = new ProjectInfo();

        /// <summary>
        /// Always true in this stub, unlike Tekla, which reports whether Tekla Structures is
        /// running and connected.
        /// </summary>
        public bool GetConnectionStatus() => true;

        public ModelInfo GetInfo() => info;

        public ProjectInfo GetProjectInfo() => projectInfo;

        public ModelObjectSelector GetModelObjectSelector() => new ModelObjectSelector();

        public ModelObject SelectModelObject(Identifier identifier)
        {
            return Objects.FirstOrDefault(x => x.Identifier.GUID == identifier.GUID);
        }

        /// <summary>
        /// Does nothing and returns true; in Tekla this pushes the changes to the model view.
        /// </summary>
        public bool CommitChanges() => true;
    }

    public class ModelInfo
    {
        public string ModelName { get; set; } = "Model";
        public string ModelPath { get; set; } = string.Empty;
    }

    public class ProjectInfo
    {
        public string Name { get; set; } = string.Empty;
        public string ProjectNumber { get; set; } = string.Empty;
    }

    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetAllObjectsWithType(Type[] types)
        {
            return new ModelObjectEnumerator(Model.Objects.Where(x => types.Any(t => t.IsInstanceOfType(x))));
        }
    }

    public class ModelObjectEnumerator : IEnumerator, IEnumerable
    {
        private readonly List<ModelObject> items;
        private int index = -1;

        internal ModelObjectEnumerator(IEnumerable<ModelObject> items)
        {
            this.items = items.ToList();
        }

        public object Current => items[index];

        public bool MoveNext() => ++index < items.Count;

        public void Reset() => index = -1;

        public IEnumerator GetEnumerator() => this;
    }

    public abstract class ModelObject
    {
        private readonly Dictionary<string, object> userProperties = new Dictionary<string, object>();
        /// <summary>
        /// Every object reports this same fixed phase; Tekla returns the phase the object is in
        /// within the model.
        /// </summary>
        private readonly Phase phase = new Phase(1, "Phase 1");

        public Identifier Identifier { get; set; } = new Identifier();

        public virtual bool Insert()
        {
            if (Identifier.GUID == Guid.Empty)
                Identifier = new Identifier(Guid.NewGuid().ToString());
            if (!Model.Objects.Contains(this))
                Model.Objects.Add(this);
            return true;
        }

        /// <summary>
        /// Only checks that the object was inserted: the shared list holds the object itself, so
        /// property changes show at once without Modify, unlike Tekla, where they are not stored
        /// until Modify is called.
        /// </summary>
        public bool Modify() => Model.Objects.Contains(this);

        public virtual bool Delete() => Model.Objects.Remove(this);

        public bool SetUserProperty(string name, string value) => SetUserProperty(name, (object)value);

        public bool SetUserProperty(string name, double value) => SetUserProperty(name, (object)value);

        public bool SetUserProperty(string name, int value) => SetUserProperty(name, (object)value);

        private bool SetUserProperty(string name, object value)
        {
            userProperties[name] = value;
            return true;
        }

        public bool GetAllUserProperties(ref Hashtable values)
        {
            foreach (var property in userProperties)
                values[property.Key] = property.Value;
            return true;
        }

        /// <summary>
        /// Only names this stub's ReportProperties supplies get values (NAME, PROFILE, MATERIAL,
        /// CLASS, FINISH and LENGTH for parts, NAME for assemblies); other names are left out of
        /// the table instead of being computed as in Tekla.
        /// </summary>
        public bool GetAllReportProperties(ArrayList stringNames, ArrayList doubleNames, ArrayList integerNames, ref Hashtable values)
        {
            var own = ReportProperties();
            foreach (ArrayList names in new[] { stringNames, doubleNames, integerNames })
                foreach (string name in names)
                    if (own.TryGetValue(name, out object value) && value != null)
                        values[name] = value;
            return true;
        }

        internal virtual Dictionary<string, object> ReportProperties() => new Dictionary<string, object>();

        public bool GetPhase(out Phase phase)
        {
            phase = this.phase;
            return true;
        }

        public virtual ModelObjectEnumerator GetChildren() => new ModelObjectEnumerator(new ModelObject[0]);
    }

    public class Phase
    {
        public Phase(int phaseNumber, string phaseName)
        {
            PhaseNumber = phaseNumber;
            PhaseName = phaseName;
        }

        public int PhaseNumber { get; set; }
        public string PhaseName { get; set; }
    }

    public class Profile
    {
        public string ProfileString { get; set; } = string.Empty;
    }

    public class Material
    {
        public string MaterialString { get; set; } = string.Empty;
    }

    public class NumberingSeries
    {
        public string Prefix { get; set; } = string.Empty;
        public int StartNumber { get; set; } = 1;
    }

    public abstract class Part : ModelObject
    {
        internal Assembly assembly;

        public string Name { get; set; } = string.Empty;
        public Profile Profile { get; set; } = new Profile();
        public Material Material { get; set; } = new Material();
        public string Class { get; set; } = string.Empty;
        public string Finish { get; set; } = string.Empty;
        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();
        public NumberingSeries PartNumber { get; set; } = new NumberingSeries();

        /// <summary>
        /// An inserted part stands in an assembly of its own until it is added to another.
        /// </summary>
        public override bool Insert()
        {
            base.Insert();
            if (assembly == null)
            {
                assembly = new Assembly { Name = Name, AssemblyNumber = AssemblyNumber, mainPart = this };
                assembly.Insert();
            }
            return true;
        }

        public Assembly GetAssembly() => assembly;

        public ModelObjectEnumerator GetWelds()
        {
            return new ModelObjectEnumerator(Model.Objects.OfType<Weld>().Where(x => x.MainObject == this || x.SecondaryObject == this));
        }

        internal override Dictionary<string, object> ReportProperties()
        {
            return new Dictionary<string, object>
            {
                { "NAME", Name }, { "PROFILE", Profile.ProfileString }, { "MATERIAL", Material.MaterialString },
                { "CLASS", Class }, { "FINISH", Finish }, { "LENGTH", Length() }
            };
        }

        internal abstract double Length();
    }

    public class Beam : Part
    {
        public Beam() { }

        public Beam(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; set; } = new Point();
        public Point EndPoint { get; set; } = new Point();

        internal override double Length()
        {
            double x = EndPoint.X - StartPoint.X, y = EndPoint.Y - StartPoint.Y, z = EndPoint.Z - StartPoint.Z;
            return Math.Sqrt(x * x + y * y + z * z);
        }
    }

    public class ContourPoint : Point
    {
        /// <summary>
        /// The chamfer argument is dropped here; Tekla's ContourPoint keeps it.
        /// </summary>
        public ContourPoint(Point point, object chamfer) : base(point.X, point.Y, point.Z) { }
    }

    public class Contour
    {
        public ArrayList ContourPoints { get; set; } = new ArrayList();
    }

    public class ContourPlate : Part
    {
        public Contour Contour { get; set; } = new Contour();

        public bool AddContourPoint(ContourPoint point)
        {
            Contour.ContourPoints.Add(point);
            return true;
        }

        /// <summary>
        /// The LENGTH report value of a contour plate is always 0 in this stub.
        /// </summary>
        internal override double Length() => 0;
    }

    public class Assembly : ModelObject
    {
        internal Part mainPart;
        private readonly List<Part> secondaries = new List<Part>();

        public string Name { get; set; } = string.Empty;
        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();

        public ModelObject GetMainPart() => mainPart;

        public ArrayList GetSecondaries() => new ArrayList(secondaries);

        /// <summary>
        /// Moves the part from its own assembly into this one, as a secondary.
        /// </summary>
        public bool Add(ModelObject modelObject)
        {
            if (!(modelObject is Part part) || part == mainPart || secondaries.Contains(part))
                return false;
            if (part.assembly != null && part.assembly.mainPart == part && !part.assembly.secondaries.Any())
                part.assembly.Delete();
            part.assembly = this;
            secondaries.Add(part);
            return true;
        }

        public override ModelObjectEnumerator GetChildren() => new ModelObjectEnumerator(new ModelObject[] { mainPart }.Concat(secondaries).Where(x => x != null));

        internal override Dictionary<string, object> ReportProperties()
        {
            return new Dictionary<string, object> { { "NAME", Name } };
        }
    }

    public class Weld : ModelObject
    {
        public ModelObject MainObject { get; set; }
        public ModelObject SecondaryObject { get; set; }
    }
}
