/*
 * Describes a flat part outlined by a list of 3D points with a thickness, for Json.NET; ToString
 * falls back from PartSpoolID to Name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media.Media3D;

namespace SydaNo
{
    public class PS_JSON_Polygon : PS_JSON_BasePart
    {
        public PS_JSON_Polygon() { }

        [ReadOnlyForUser]
        [MeasureUnitType(enum_MeasureUnitType.Distance)]
        [Range(0, double.MaxValue)]
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal Thickness { get; set; }

        /// <summary>
        /// Starts empty so points can be added to a new polygon, and DisallowNull rejects a JSON
        /// null for the list.
        /// </summary>
        [JsonProperty(Required = Required.DisallowNull, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<Point3D> Points { get; set; } = new List<Point3D>();

        public override string ToString()
        {
            return PartSpoolID ?? Name;
        }

    }
}
