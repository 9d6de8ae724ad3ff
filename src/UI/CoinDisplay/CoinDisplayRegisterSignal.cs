/*
 * Plain message object that carries one UICoinDisplay reference in a public field.
 */
namespace Game.UI.CoinDisplay
{
  public class CoinDisplayRegisterSignal
  {
    public UICoinDisplay CoinDisplay;
  }
}
