/*
 * Two empty marker attributes for any target, carrying no data; only their presence matters, as on
 * PS_JSON_Joint.Units.
 */
namespace SydaNo
{
    using System;

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyForUserAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class NotVisibleForUserAttribute : Attribute
    {
    }
}
