using System.Configuration;
using System.ComponentModel;

namespace Brirorex.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.2.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the single instance so reads and writes from several threads are
		/// serialized.
		/// </summary>
		private static Settings defaultInstance = (Settings)global::System.Configuration.SettingsBase.Synchronized(new Settings());

		private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e)
		{
		}

		private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
		{
		}

		public static global::Brirorex.Properties.Settings Default
		{
			get
			{
				return Settings.defaultInstance;
			}
		}

		/// <summary>
		/// User-scoped, so a changed value persists per Windows user only after Save is called;
		/// until then the attribute default "False" applies.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool udpServerEnabled
		{
			get
			{
				// The cast throws if the stored value is not a bool.
				return (bool)this["udpServerEnabled"];
			}
			set
			{
				this["udpServerEnabled"] = value;
			}
		}

		/// <summary>
		/// Default is the loopback address, so the server reaches only this machine until changed.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		[global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
		[global::System.Configuration.UserScopedSettingAttribute]
		public string udpServerIp
		{
			get
			{
				return (string)this["udpServerIp"];
			}
			set
			{
				this["udpServerIp"] = value;
			}
		}

		/// <summary>
		/// Server and client ports share the default 42201; as a ushort a port must lie in 0 to
		/// 65535.
		/// </summary>
		[global::System.Configuration.UserScopedSettingAttribute]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		[global::System.Configuration.DefaultSettingValueAttribute("42201")]
		public ushort udpServerPort
		{
			get
			{
				return (ushort)this["udpServerPort"];
			}
			set
			{
				this["udpServerPort"] = value;
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		[global::System.Configuration.UserScopedSettingAttribute]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool udpClientEnabled
		{
			get
			{
				return (bool)this["udpClientEnabled"];
			}
			set
			{
				this["udpClientEnabled"] = value;
			}
		}

		[global::System.Configuration.UserScopedSettingAttribute]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		[global::System.Configuration.DefaultSettingValueAttribute("42201")]
		public ushort udpClientPort
		{
			get
			{
				return (ushort)this["udpClientPort"];
			}
			set
			{
				this["udpClientPort"] = value;
			}
		}
	}
}
