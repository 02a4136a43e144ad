using Xunit;
using SydaNo;
using System.Windows.Media.Media3D;
namespace ZenbeRia.Tests { public class Smoke { [Fact] public void P() { var p = new PS_JSON_Part(); p.PartEnd1.EndPoint = new Point3D(0,0,0); p.PartEnd2.EndPoint = new Point3D(3,4,0); Assert.Equal(5m, p.Length); Assert.Contains("\"3,4,0\"", Newtonsoft.Json.JsonConvert.SerializeObject(p)); string e; PS_JSON_Part.LoadPS_JSON("x","{bad",out e); Assert.Contains("File format", e);} } }
