/*
 * Wraps an external-interface call and reads an optional bool full-screen flag from its first
 * argument.
 */
using FlashPlayerProxy;

namespace TrialFlashPlayer
{
    public class FullScreenEventArg : ExternalInterfaceCallEventArgs
    {
        private bool _hasFullScreen = false;
        private bool _fullScreen = false;

        public FullScreenEventArg(ExternalInterfaceCall functionCall) : base(functionCall)
        {
            object[] args = functionCall.Arguments;
            // HasFullScreen separates a missing or non-bool argument from a real false, since
            // FullScreen reads false in both cases.
            if (args != null && args.Length > 0 && args[0] is bool)
            {
                this._fullScreen = (bool)args[0];
                this._hasFullScreen = true;
            }
        }

        public bool HasFullScreen
        {
            get { return this._hasFullScreen; }
        }

        public bool FullScreen
        {
            get { return this._fullScreen; }
        }
    }
}
