/*
 * Declares the sets of named integer choices used across the parts model. The part classes here
 * use enum_Units to pick a unit conversion factor and enum_MeasureUnitType to tag which kind of
 * quantity a property holds.
 */
namespace SydaNo
{
    public enum enum_TorchType
    {
        Default = 0,      //For Non-Gantry systems
        Plasma = 1,
        Gas = 2,
        Etch = 3,
        Mark = 4,
    }


    public enum enum_CutComp
    {
        None = 0,
        Right = 1,
        Left = 2,
        Auto = 3,

    }

    public enum enum_CutSurface
    {
        ID = 0,
        OD = 1,
    }

    /// <summary>
    /// The values skip numbers such as 3, 5, 8 and 9, so code that stores these as integers must
    /// use the listed values rather than positions.
    /// </summary>
    public enum enum_CutType
    {
        unknown = 0,         
        Straight=1,            
        Miter=2,
        Saddle=4,
        Hole=6,
        Rectangle=7,
        Y_Branch=10,
        Y_Trunk=11,
        Elbow_Support=12,
        Ellipse=13,
        Slit=16,                   
        G_Code=17,                 
        Cone=18
    }

    public enum enum_HoleTypeOnIntersection
    {               
        None=0,
        Holes=1,
        HolesAndSizeOnSize=2,    
    }

    public enum enum_InOut
    {
        In = 0,
        Out = 1
    }

    public enum enum_JointType
    {
        Weld = 0,        
        Coupling = 1,    
        Flange = 2,      
        FPT = 3,         
        MPT = 4 
    }

    /// <summary>
    /// No explicit values are given, so the members count up from Angle = 0 to Volume = 5, and
    /// inserting a member shifts the numbers of those after it.
    /// </summary>
    public enum enum_MeasureUnitType
    {
        Angle, Area, Distance, Percentage, Tempurature, Volume
    }

    /// <summary>
    /// On is 0, so an unset enum_OnOff field defaults to On.
    /// </summary>
    public enum enum_OnOff
    {
        On = 0, Off = 1
    }

    /// <summary>
    /// Inches and Millimeters share their values with inch and mm, so either spelling compares
    /// equal; unknown is the value PS_JSON_Part.ConvertToUnits rejects.
    /// </summary>
    public enum enum_Units
    {
        inch = 0,
        mm = 1,
        unknown = 2,
        Inches = inch,
        Millimeters = mm,
    }

    public enum enum_RightLeft
    {
        On_Right = 0, // when Up Vector is 'X'
        On_Left = 1,   // when Up Vector is '-X'
    }

    public enum enum_SaddleTypeOnIntersection
    {
        None = 0,
        SetOn = 1,
        SetIn = 2,
        Auto = 3, // determined by SeamAngle
    }
}
