/*
 * An app-specific entry type adding nothing to the XLabs ExtendedEntry.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace com.dallato.app
{
    public class DallatoEntry : ExtendedEntry
    {
        public DallatoEntry()
        {
        }
    }
}
