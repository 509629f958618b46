/*
 * Declares read-only access to an SMS message's direction, text, phone and two timestamps.
 */
using System;
namespace Talmevik.Common
{
    public interface ISMSMessage
    {
        byte Direction { get; }
        string Message { get; }
        string Phone { get; }
        DateTime CreatedDate { get; }
        DateTime Timestamp { get; }
    }
}
