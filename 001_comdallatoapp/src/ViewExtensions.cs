/*
 * Walks up an element's Parent chain and returns the nearest ancestor that is a Page. The element
 * itself is not checked, and a null element or one with no Page above it gives null.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public static class ViewExtensions
    {
        public static Page GetParentPage(this VisualElement element)
        {
            if (element != null)
            {
                Element parent = element.Parent;
                while (parent != null)
                {
                    if (parent is Page)
                        return parent as Page;
                    parent = parent.Parent;
                }
            }
            return null;
        }
    }
}
