/*
 * Plain property bags for cut and label details: a cut item holds an array of cuts, and a label
 * records printer and size. No values are checked.
 */
namespace LanriDex.Models
{
    public class Metadata_Cut
    {
        /// <summary>
        /// Nullable, unlike the other numbers, so a cut can have no bevel angle at all.
        /// </summary>
        public decimal? BevelAngle { get; set; }
        public decimal CutLength { get; set; }
        public decimal CutTimeMinutes { get; set; }

        public string CutType { get; set; }
        public decimal Kerf { get; set; }
    }

    public class Metadata_CutItem
    {
        public Metadata_Cut[] Cuts { get; set; }
        public decimal Length { get; set; }
        public string MaterialType { get; set; }
        public decimal OuterDiameter { get; set; }
        public decimal WallThickness { get; set; }
    }

    public class Metadata_Label
    {
        public string Printer { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
    }
}
