/*
 * Plain public-field record holding a position, a path and a name, with no behavior.
 */
namespace Obretor.Net.Tools.SDK.Core.MailServices.Mapi
{
    public class EnvelopAttachment
    {
        public int position;
        public string path;
        public string name;
    }
}
