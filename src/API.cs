/*
 * Bridges calls from the hosted Flash movie to a Licence object and to handlers supplied by the
 * host. The constructor subscribes a dispatcher to the base class's call event. Each incoming call
 * is routed by function name to a licence query or action, to the FullScreen event, or to
 * UnknownCall, and the returned object goes back to the movie. CallFullScreenChanged works in the
 * other direction, notifying the movie.
 */
using AxShockwaveFlashObjects;
using FlashPlayerProxy;

namespace TrialFlashPlayer
{
    public delegate bool FullScreenEventHandler(object sender, FullScreenEventArg e);

    public class API : ExternalInterfaceAPICore
    {
        private Licence licence;

        public event FullScreenEventHandler FullScreen;
        public API(AxShockwaveFlash flashControl, Licence licence)
            : base(flashControl)
        {
            this.licence = licence;
            // Without this subscription, no movie call would reach the switch in
            // API_ExternalInterfaceCall.
            this.ExternalInterfaceCall += new ExternalInterfaceCallEventHandler(API_ExternalInterfaceCall);
        }



        public void CallFullScreenChanged(bool full)
        {
            Call("fullScreenChanged", new object[] { full });
        }

        public event ExternalInterfaceCallEventHandler UnknownCall;


        private object API_ExternalInterfaceCall(object sender, ExternalInterfaceCallEventArgs e)
        {
            string functionName = e.FunctionCall.FunctionName;
            switch (functionName)
            {

                case "fullScreen":
                    if (FullScreen != null)
                    {
                        // The handler's bool becomes the movie's return value; with no subscriber
                        // the movie receives false.
                        return FullScreen(sender, new FullScreenEventArg(e.FunctionCall));
                    }
                    return false;

                case "isProductActivated":
                    return licence.IsActivated;

                case "activateProduct":
                    object[] args = e.FunctionCall.Arguments;
                    // Only a string first argument is passed to activate; anything else breaks out
                    // of the switch and the movie receives null.
                    if (args != null && args.Length > 0 && args[0] is string)
                    {
                        return licence.activate((string)args[0]);
                    }
                    break;

                case "deactivateProduct":
                    return licence.deactivate();

                case "trialDaysLeft":
                    return licence.DaysLeft;

                case "trialRunsLeft":
                    return licence.RunLeft;

                case "licenceKey":
                    return licence.LicenceKey;

                // Unmatched names go to UnknownCall so the host can add functions; with no
                // subscriber the result is null.
                default:
                    if (UnknownCall != null)
                    {
                        return this.UnknownCall(sender, e);
                    }
                    break;
            }
            return null;
        }
    }
}
