// Stand-in for the Flash Player ActiveX control (AxShockwaveFlashObjects.AxShockwaveFlash), which can't run here.
// It plays no SWF: Movie names a text file of ExternalInterface requests, one a line, raised as FlashCall in order.
// Requests, answers and calls to the movie are written to standard output.
using System;
using System.IO;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public delegate void _IShockwaveFlashEvents_FlashCallEventHandler(object sender, _IShockwaveFlashEvents_FlashCallEvent e);

    public class _IShockwaveFlashEvents_FlashCallEvent
    {
        public string request;

        public _IShockwaveFlashEvents_FlashCallEvent(string request)
        {
            this.request = request;
        }
    }

    public class AxShockwaveFlash : Control
    {
        private string movie;

        public event _IShockwaveFlashEvents_FlashCallEventHandler FlashCall;

        public AxShockwaveFlash()
        {
            // The player's own menu, which a right click opens.
            ContextMenu = new ContextMenu(new MenuItem[] { new MenuItem("About Flash Player") });
        }

        public string Movie
        {
            get { return movie; }
            set
            {
                movie = value;
                foreach (string line in File.ReadAllLines(value))
                {
                    Console.WriteLine("request: " + line);
                    if (FlashCall != null)
                    {
                        FlashCall(this, new _IShockwaveFlashEvents_FlashCallEvent(line));
                    }
                }
            }
        }

        public void SetReturnValue(string returnValue)
        {
            Console.WriteLine("answer: " + returnValue);
        }

        public string CallFunction(string request)
        {
            Console.WriteLine("call: " + request);
            return "<undefined/>";
        }
    }
}
