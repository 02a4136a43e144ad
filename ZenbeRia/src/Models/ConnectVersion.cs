/*
 * The host applications the program can run in; frmMain passes Tekla.
 */
namespace ZenbeRia.Models
{
    public enum ConnectVersion
    {
        Revit,
        AutoCAD,
        Inventor,
        SDS2,
        Tekla
    }
}
