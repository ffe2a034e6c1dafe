/*
 * Holds a title and a message together with a link address and its display name.
 */
namespace EvlaTec.DataClasses
{
    public class MessageWithURL
    {
        public string URL { get; set; }
        public string URLName { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
