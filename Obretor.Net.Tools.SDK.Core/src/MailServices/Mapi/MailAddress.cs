/*
 * Pair of an address and a display name. Both are set only through a constructor and exposed
 * read-only, so they cannot change afterwards.
 */
using System;

namespace Obretor.Net.Tools.SDK.Core.MailServices.Mapi
{
    public class MailAddress
    {
        private string _DisplayName = String.Empty;
        private string _Address = String.Empty;

        public string DisplayName
        {
            get 
            {
                return this._DisplayName;
            }
        }

        public string Address
        {
            get 
            {
                return this._Address;
            }
        }


        public MailAddress(string address, string displayName)
        {
            this._DisplayName = displayName;
            this._Address = address;
        }

        /// <summary>
        /// Given only an address, that address is also used as the display name.
        /// </summary>
        public MailAddress(string address)
        {
            this._DisplayName = address;
            this._Address = address;
        }
    }
}
