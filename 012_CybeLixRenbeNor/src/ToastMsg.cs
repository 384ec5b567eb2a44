/*
 * IMessenger message for a toast. Message, LinkText and Source are fixed at construction, while
 * LinkPath and Owner stay settable. The link text and path default to empty strings, and Source
 * defaults to 0.
 */
using System.Windows;
using System.Windows.Markup;
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class ToastMsg:IMessenger
    {
        public int Source{ get; }

        public string LinkText { get;}

        public string LinkPath { get; set; }

        public string Message { get; }

        public object Owner { get; set; }

        public ToastMsg(string message, string linkText="", string linkPath = "",int source=0)
        {
            Message = message;
            LinkText = linkText;
            LinkPath = linkPath;
            Source = source;
        }
    }
}
