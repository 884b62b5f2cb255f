/*
 * Lists font identifiers; fontcustom is its only member and its default.
 */
namespace com.dallato.app
{
    public enum FontName
    {
        fontcustom
    }
}
