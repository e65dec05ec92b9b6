using System.Runtime.InteropServices;

namespace lib_GardazoProt_SW.NET.Types
{
  /// <summary>
  /// Packed into 13 bytes: the packet type, then the 12-byte identifier as three uints.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 13)]
  struct SaveAsDefault
  {
    public byte packetType;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public uint[] UUID;
  }
}
