namespace SydaNo
{
    /// <summary>
    /// A property together with its mapping attribute, as CopyObjHelper reads them.
    /// </summary>
    public class IField<TProp, TAttr>
    {
        public TProp Prop { get; }

        public TAttr Attr { get; }

        public IField(TProp prop, TAttr attr)
        {
            Prop = prop;
            Attr = attr;
        }
    }
}
