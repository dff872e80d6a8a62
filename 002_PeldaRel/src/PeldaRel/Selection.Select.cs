using System.Collections.Generic;
using System.Linq;

namespace PeldaRel
{
    public partial class Selection
    {
        /// <summary>
        /// Makes objs the selection: objects that leave it are told they are deselected, the new
        /// selection is told it is selected, then the listeners get the new list. A null array
        /// clears the selection.
        /// </summary>
        public void Select(SelectionMode mode, ISelectableObject[] objs)
        {
            var selected = objs == null ? new List<ISelectableObject>() : objs.Distinct().ToList();
            var left = objects.Where(o => !selected.Contains(o)).ToList();
            OnDeselect(left);
            objects = selected;
            OnSelect(objects);
            onSelectionChanged?.Invoke(objects);
        }
    }
}
