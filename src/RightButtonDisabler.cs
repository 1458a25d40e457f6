/*
 * A message filter that, once added to an application's message loop, swallows three specific
 * window message codes by returning true and lets every other message through.
 */
using System.Windows.Forms;

namespace TrialFlashPlayer
{
    public class RightButtonDisabler : IMessageFilter
    {
        #region IMessageFilter Members

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == 0x0204 || m.Msg == 0x0205 || m.Msg == 0x0206)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
