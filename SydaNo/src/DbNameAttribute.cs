/*
 * Attribute, allowed on any target, that stores one name string passed to its constructor.
 */
namespace SydaNo
{
    using System;

    [AttributeUsage(AttributeTargets.All)]
    public class DbNameAttribute : Attribute
    {
        public string Name;

        public DbNameAttribute(string name)
        {
            Name = name;
        }
    }
}
