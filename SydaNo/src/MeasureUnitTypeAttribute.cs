/*
 * Attribute, allowed on any target, that tags an element with one enum_MeasureUnitType value given
 * at construction.
 */
namespace SydaNo
{
    using System;


    [AttributeUsage(AttributeTargets.All)]
    public class MeasureUnitTypeAttribute : Attribute
    {
        public enum_MeasureUnitType UnitType;
        public MeasureUnitTypeAttribute(enum_MeasureUnitType unitType)
        {
            UnitType = unitType;
        }
    }
}
