/*
 * Extends the JSON part with pipe and scheduling fields such as heat number, bar code, pipe length
 * and position on the pipe, so one object can describe both a pipe and a part placed on it. Only
 * MachineName carries its own JSON and database attributes here, and the rest use Json.NET's
 * default handling, so they are written even when null.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace SydaNo
{
    /// <summary>
    ///  A class that is an ammalgam of the legacy combination of a pipe and a part
    /// </summary>
    public class PS_JSON_PartInterop : PS_JSON_Part
    {
        public decimal? ActualCutTime { get; set; }

        public string CutTimesMinutesEstimates { get; set; }

        public string DateDesignCreated { get; set; }

        public string DateScheduledPartCreated { get; set; }

        public string HeatNumber { get; set; }

        public string Left_End_Note { get; set; }

        public string LengthConverted { get; set; }


        /// <summary>
        /// MaxLength(50) is a data annotation for validators, and Json.NET does not check it when
        /// reading.
        /// </summary>
        [JsonProperty(Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore)]
        [MaxLength(50)]
        [DbName("MachineName")]
        public string MachineName { get; set; }

        public string MaterialShape { get; set; }

        public string NestedPartCutGroup { get; set; }

        public int OrderOnPipe { get; set; }

        public string PartIsMetric { get; set; }

        public string PipeBarCode { get; set; }

        public string PipeCutGroup { get; set; }

        public string PipeID { get; set; }

        public string PipeIsMetric { get; set; }

        public double PipeLength { get; set; }

        public string PipeNotes { get; set; }

        public string PipePriority { get; set; }

        public string Right_End_Note { get; set; }

        public long? ScheduledPartID { get; set; }

        public string Status { get; set; }

        public string TrueLength { get; set; }

        public decimal? XRotOnPipe { get; set; }

        public decimal? YStartOnPipe { get; set; }



        /// <summary>
        /// Starts at 1 for a new object, and a value in the JSON replaces it on load.
        /// </summary>
        public int Quantity { get; set; } = 1;

    }
}
