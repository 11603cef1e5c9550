/*
 * Plain public-field record of one message's id, date, sender, subject and unread flag, with no
 * behavior.
 */
using System;

namespace Obretor.Net.Tools.SDK.Core.MailServices.Mapi
{
    public class Envelop
    {
        public string id;
        public DateTime date;
        public string from;
        public string subject;
        public bool unread;
        public int atts;
    }
}
