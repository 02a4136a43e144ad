namespace SydaNo
{
    using System;

    /// <summary>
    ///  Set this on properties in your classes to determine if on import and export
    ///  There's code in PSBasecClasses that use reflection to detect the class
    ///  properties that have this attribute and it there's a value in that position, and
    ///  it is true, it does a converion to from local units and if out outgoing does
    ///  the reverse before export.
    ///
    ///  Basically this drives the unit conversion process, reducing the amount of
    ///  code that would otherwise be required
    ///
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class UnitsConvertRequiredAttribute : Attribute
    {
        public bool unitsConvertRequired;

        public UnitsConvertRequiredAttribute(bool ucr)
        {
            unitsConvertRequired = ucr;
        }
    }
}
