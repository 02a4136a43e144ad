namespace SydaNo
{
    using System.Collections.Generic;
    using System.Data.Linq.Mapping;
    using System.Linq;
    using System.Reflection;


    /// <summary>
    /// Effectively this provides us with an extension method so that we can copy objects of the same type
    /// </summary>
    public static class CopyObjHelper
    {
        public static bool CopyObj<T>(this T from, T to, bool SkipBlanksAndNulls = false)
        {
            //Assume T is of the same type
            //This creates a IField of our type with a mapping attr that defines which columns
            //the LINQ Query maps to.
            //
            IEnumerable<IField<PropertyInfo, ColumnAttribute>> members =
                typeof(T).GetProperties().Select(
                    p => new IField<PropertyInfo,
                        ColumnAttribute>(p, (ColumnAttribute)p.GetCustomAttributes(
                            typeof(ColumnAttribute), true).SingleOrDefault()));

            //Build a copy of the whole object
            foreach (var member in members)
            {
                // A property without a setter (a computed or static one) is not copied.
                if (!member.Prop.CanWrite)
                    continue;

                // Do we want to skip null or blank?
                // If string value is blank or it's not a string and it's null then leave the value in the 
                // receiving record as is
                object fromValue = member.Prop.GetValue(from, null);
                if (!SkipBlanksAndNulls || (fromValue != null && fromValue.ToString() != string.Empty))
                    member.Prop.SetValue(to, member.Prop.GetValue(from, null), null);
            }
            return true;
        }
    }
}
