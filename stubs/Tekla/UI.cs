// Stand-in for the Tekla Structures Open API (Tekla.Structures.Model.UI): the objects selected in the
// model view. Not Tekla's code.
using System.Collections;
using System.Linq;

namespace Tekla.Structures.Model.UI
{
    public class ModelObjectSelector
    {
        private static ArrayList selected = new ArrayList();

        public bool Select(ArrayList objectsToSelect)
        {
            selected = new ArrayList(objectsToSelect);
            return true;
        }

        public ModelObjectEnumerator GetSelectedObjects()
        {
            return new ModelObjectEnumerator(selected.OfType<ModelObject>());
        }
    }
}
