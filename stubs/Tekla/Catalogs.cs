// Stand-in for the Tekla Structures Open API (Tekla.Structures.Catalogs): the profile catalog, filled
// in code. Not Tekla's code.
using System.Collections;
using System.Collections.Generic;

namespace Tekla.Structures.Catalogs
{
    public class CatalogHandler
    {
        internal static readonly List<LibraryProfileItem> Profiles = new List<LibraryProfileItem>();

        /// <summary>
        /// Always true in this stub; Tekla's handler reports whether a running Tekla Structures is
        /// connected.
        /// </summary>
        public bool GetConnectionStatus() => true;

        public ProfileItemEnumerator GetLibraryProfileItems() => new ProfileItemEnumerator(Profiles);
    }

    public class ProfileItemEnumerator
    {
        private readonly List<ProfileItem> items;
        private int index = -1;

        internal ProfileItemEnumerator(IEnumerable<ProfileItem> items)
        {
            this.items = new List<ProfileItem>(items);
        }

        public object Current => items[index];

        public bool MoveNext() => ++index < items.Count;
    }

    public abstract class ProfileItem
    {
        public string ProfileName { get; set; } = string.Empty;
        public ArrayList aProfileItemParameters { get; set; } = new ArrayList();
    }

    public class LibraryProfileItem : ProfileItem
    {
        public bool Insert()
        {
            CatalogHandler.Profiles.Add(this);
            return true;
        }
    }

    public class ProfileItemParameter
    {
        public string Property { get; set; } = string.Empty;
        public double Value { get; set; }
    }
}
