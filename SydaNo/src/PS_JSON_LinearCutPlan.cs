namespace SydaNo
{
    using System.Collections.Generic;


    public class PS_JSON_LinearCutPlan
    {
        //Only supporting linear cut plans here as it does not support other geometries
        public List<PS_JSON_PartInterop> PartList { get; set; }

        public string HeatNumber { get; set; }

        public double Kerf { get; set; }

        public string MaterialType { get; set; }

        //Instead of resolving it back from the intenal PipeRefNo passing this through
        public long PipeId { get; set; }

        public decimal StockLength { get; set; }

        public PS_JSON_LinearCutPlan()
        {
            PartList = new List<PS_JSON_PartInterop>();
        }
    }
}
