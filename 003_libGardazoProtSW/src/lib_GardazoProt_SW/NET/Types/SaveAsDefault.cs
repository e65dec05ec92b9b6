using System.Runtime.InteropServices;

namespace lib_GardazoProt_SW.NET.Types
{
  /// <summary>
  /// Declared size is fixed at 13 bytes regardless of the field list.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 13)]
  struct SaveAsDefault
  {
    public byte packetType;
    public uint[] UUID;
  }
}
