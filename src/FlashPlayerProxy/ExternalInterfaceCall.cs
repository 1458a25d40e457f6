/*
 * Carries one decoded call from the movie to subscribers: the function name and its argument
 * values, which cannot be replaced after construction. The handler delegate returns an object,
 * which becomes the answer sent back to the movie.
 */
using System;

namespace FlashPlayerProxy
{
    public delegate object ExternalInterfaceCallEventHandler(object sender, ExternalInterfaceCallEventArgs e);

    public class ExternalInterfaceCall
    {
        public ExternalInterfaceCall(string functionName, object[] arguments)
        {
            FunctionName = functionName;
            Arguments = arguments;
        }

        public string FunctionName { get; private set; }

        /// <summary>
        /// The array is stored as passed, without a copy.
        /// </summary>
        public object[] Arguments { get; private set; }
    }

    public class ExternalInterfaceCallEventArgs : EventArgs
    {
        public ExternalInterfaceCallEventArgs(ExternalInterfaceCall functionCall)
        {
            FunctionCall = functionCall;
        }

        public ExternalInterfaceCall FunctionCall { get; private set; }
    }
}
