/*
 * An app-specific editor type that adds nothing to the XLabs ExtendedEditor.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace com.dallato.app
{
    public class DallatoEditor : ExtendedEditor
    {
        public DallatoEditor()
        {
        }
    }
}
