using System.Windows.Media.Media3D;

namespace ZenbeRia.Models
{
    /// <summary>
    /// Model data carried in a cut: where a tee's branch pipe meets it.
    /// </summary>
    public class ModelData
    {
        public Point3D BranchPoint { get; set; }
    }
}
