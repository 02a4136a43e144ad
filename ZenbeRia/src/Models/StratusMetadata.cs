namespace ZenbeRia.Models
{
    /// <summary>
    /// What a TorneNex cut list holds, and where it belongs.
    /// </summary>
    public class StratusMetadata
    {
        public string NominalSize { get; set; }
        public decimal OuterDiameter { get; set; }
        public decimal WallThickness { get; set; }
        public string Material { get; set; }
        public int ItemCount { get; set; }
        public decimal TotalLength { get; set; }
        public string ProjectId { get; set; }
        public string ModelId { get; set; }
        public string PackageId { get; set; }
    }
}
