/*
 * Layout of JSON text output, compact or indented; Compact is the default.
 */
namespace SimpleJSON
{
    public enum JSONTextMode
    {
        Compact,
        Indent
    }
}
