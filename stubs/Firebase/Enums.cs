// Stand-in for the status enums of the Firebase/Styx packet library, written from their callers
// (only OK is compared; the status is also logged with ToString()).
namespace com.cubeia.firebase.io.protocol.Enums
{
    public enum ResponseStatus
    {
        OK = 0,
        FAILED = 1
    }

    public enum JoinResponseStatus
    {
        OK = 0,
        FAILED = 1
    }
}
