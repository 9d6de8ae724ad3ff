/*
 * Signal type with no fields; the type alone carries the message.
 */
namespace Game.UI.Windows.Signals
{
    public class OpenWindowSignal
    {        
    }
}
