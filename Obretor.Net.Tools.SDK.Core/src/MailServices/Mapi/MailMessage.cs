/*
 * Holds one outgoing message: a sender, To, CC and BCC recipient lists, attachments as path
 * strings, subject, body and a flag for an HTML body. Sender starts as null, while subject and
 * body start as empty strings. Nothing is validated when values are set.
 */
using System;
using System.Collections.Generic;

namespace Obretor.Net.Tools.SDK.Core.MailServices.Mapi
{
    public class MailMessage
    {
        private MailAddress _Sender;

        private List<MailAddress> _Recipients = new List<MailAddress>();
        private List<MailAddress> _CCRecipients = new List<MailAddress>();
        private List<MailAddress> _BCCRecipients = new List<MailAddress>();
        private List<string> _Attachments = new List<string>();

        private string _Subject = String.Empty;
        private string _Body = String.Empty;
        private string _FullPath = String.Empty;
        private bool _BodyIsHtml = false;

        public MailAddress Sender
        {
            get 
            {
                return this._Sender;
            }
            set 
            {
                this._Sender = value;
            }
        }

        /// <summary>
        /// The getter hands out the live list, so callers add or remove recipients through it, but
        /// they cannot replace the list. The CC, BCC and attachment lists work the same way, and
        /// none of them starts as null.
        /// </summary>
        public List<MailAddress> Recipients
        {
            get 
            {
                return this._Recipients;
            }
        }

        public List<MailAddress> CCRecipients
        {
            get 
            {
                return this._CCRecipients;
            }
        }

        public List<MailAddress> BCCRecipients
        {
            get 
            {
                return this._BCCRecipients;
            }
        }

        public List<string> Attachments
        {
            get 
            {
                return this._Attachments;
            }
        }

        public string Subject
        {
            get 
            {
                return this._Subject;
            }
            set 
            {
                this._Subject = value;
            }
        }

        public string Body
        {
            get 
            {
                return this._Body;
            }
            set 
            {
                this._Body = value;
            }
        }

        public bool BodyIsHtml
        {
            get 
            {
                return this._BodyIsHtml;
            }
            set 
            {
                this._BodyIsHtml = value;
            }
        }
    }
}
