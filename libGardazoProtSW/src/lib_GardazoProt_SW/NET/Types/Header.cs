
namespace lib_GardazoProt_SW.NET.Types
{
  /// <summary>
  /// The fields of a received frame that come before its payload.
  /// </summary>
  public struct Header
  {
    public byte packetNumber;
    public byte source;
    public byte payloadType;
  }
}
