/*
 * Bridges a Flash control and .NET code over the ExternalInterface XML format. Requests the movie
 * raises through FlashCall are parsed and their arguments decoded, then passed to the
 * ExternalInterfaceCall event; the handler's return value is encoded as the answer. Call goes the
 * other way: it builds an invoke element and decodes the movie's reply. EncodeValue and
 * DecodeValue map null, booleans, strings and numbers between the two sides, and numbers always
 * come back as double.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using AxShockwaveFlashObjects;

namespace FlashPlayerProxy
{
    // Answers the movie's ExternalInterface calls and calls the movie, in Flash Player's XML format.
    public class ExternalInterfaceAPICore
    {
        private AxShockwaveFlash flashControl;

        public event ExternalInterfaceCallEventHandler ExternalInterfaceCall;

        public ExternalInterfaceAPICore(AxShockwaveFlash flashControl)
        {
            this.flashControl = flashControl;
            flashControl.FlashCall += new _IShockwaveFlashEvents_FlashCallEventHandler(flashControl_FlashCall);
        }

        public object Call(string functionName, object[] arguments)
        {
            string request = "<invoke name=\"" + SecurityElement.Escape(functionName) + "\" returntype=\"xml\"><arguments>"
                + string.Concat(arguments.Select(EncodeValue)) + "</arguments></invoke>";
            // The reply is a single value element, and an <undefined/> reply decodes to null.
            return DecodeValue(XElement.Parse(flashControl.CallFunction(request)));
        }

        private void flashControl_FlashCall(object sender, _IShockwaveFlashEvents_FlashCallEvent e)
        {
            XElement invoke = XElement.Parse(e.request);
            // Each child of <arguments> is decoded in order; a request with no arguments element
            // makes Element return null and throws here.
            object[] arguments = invoke.Element("arguments").Elements().Select(DecodeValue).ToArray();
            object result = null;
            // With no subscriber the movie gets <null/>; with several subscribers, only the last
            // handler's return value is sent.
            if (ExternalInterfaceCall != null)
            {
                result = ExternalInterfaceCall(this, new ExternalInterfaceCallEventArgs(new ExternalInterfaceCall((string)invoke.Attribute("name"), arguments)));
            }
            flashControl.SetReturnValue(EncodeValue(result));
        }

        private static string EncodeValue(object value)
        {
            switch (value)
            {
                case null:
                    return "<null/>";
                case bool flag:
                    return flag ? "<true/>" : "<false/>";
                case string text:
                    return "<string>" + SecurityElement.Escape(text) + "</string>";
                default:
                    // Every other type is written with invariant culture, so 2.5 stays 2.5 rather
                    // than 2,5 under comma locales.
                    return "<number>" + Convert.ToString(value, CultureInfo.InvariantCulture) + "</number>";
            }
        }

        private static object DecodeValue(XElement value)
        {
            switch (value.Name.LocalName)
            {
                case "string":
                    return value.Value;
                case "number":
                    // A movie passing 5 gives the handler 5.0 as a double, never an int.
                    return double.Parse(value.Value, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                default:
                    // <null/>, <undefined/> and any other element, such as an array or object,
                    // decode to null.
                    return null;
            }
        }
    }
}
