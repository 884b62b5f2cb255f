/*
 * Wraps an item fixed at construction with a selectable flag whose changes are reported through
 * SetField, for binding in selection lists.
 */
namespace com.dallato.app
{
    public class ReadOnlySelectable<T> : BaseViewModel
    {
        private bool _selected;
        public ReadOnlySelectable(T item)
        {
            Item = item;
        }

        public T Item { get; private set; }
        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetField(ref _selected, value);
            }
        }        
    }
}
