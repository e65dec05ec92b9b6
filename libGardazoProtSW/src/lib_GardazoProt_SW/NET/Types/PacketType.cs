/*
 * Two int-backed enums: one numbers the kinds of packet, the other numbers the value types a
 * parameter can take.
 */
namespace lib_GardazoProt_SW.NET.Types
{
  public enum PacketType : int
  {
		RequestDeviceID = 0x00,
		RespondDeviceID = 0x01,
		SetTxID = 0x02,
		RequestFirmwareVersion = 0x03,
		RespondFirmwareVersion = 0x04,
		FirmwareStart = 0x05,
		FirmwareData = 0x06,
		FirmwareEnd = 0x07,
		RequestDeviceName = 0x08,
		RespondDeviceName = 0x09, 
		RequestConfigurationValue = 0x0A, 
		RespondConfigurationValue = 0x0B, 
		SetConfigurationValue = 0x0C, 
		RequestConfigurationName = 0x0D, 
		RespondConfigurationName = 0x0E, 
		LoadDefault = 0x0F,
    SaveAsDefault = 0x10,
		/// <summary>
		/// Codes jump from 0x10 to 0x20 and from 0x21 to 0x50, so these values do not follow on
		/// from the ones above.
		/// </summary>
		DebugOutput = 0x20,
		Reboot = 0x21,
		TunneledData = 0x50,
		TunneledDataRaw = 0x51
	}

	public enum ParameterType : int
	{
    /// <summary>
    /// Values run without gaps from 0x00 to 0x13, twenty members in all.
    /// </summary>
    _bool = 0x00,
    _char = 0x01,
		s8 = 0x02,
		u8 = 0x03,
		s16LE = 0x04,
		s16BBE = 0x05,
		u16LE = 0x06,
		u16BE = 0x07,
		s32LE = 0x08,
		s32BE = 0x09,
		u32LE = 0x0A,
		u32BE = 0x0B,
		s64LE = 0x0C,
		s64BE = 0x0D,
		u64LE = 0x0E,
		u64BE = 0x0F,
		f32LE = 0x10,
		f32BE = 0x11,
    f64LE = 0x12,
    f64BE = 0x13
	}
}
