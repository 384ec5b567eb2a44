/*
 * Empty marker class with no fields; it does not implement IMessenger.
 */
namespace CybeLix.RenbeNor
{
    public class VoiceRejectMsg
    {
        public VoiceRejectMsg() { }
    }
}
