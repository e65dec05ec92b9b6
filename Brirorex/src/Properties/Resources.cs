/*
 * Gives typed access to the assembly's embedded string and object resources. It holds one shared
 * ResourceManager, created on first use, and a culture value that callers can set and read back.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Brirorex.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Starts as null and changes only through the Culture setter.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// The manager is built once and kept in the static field, so later reads return
				// the same instance.
				if (object.ReferenceEquals(Resources.resourceMan, null))
				{
					// Lookups through this manager fail with MissingManifestResourceException
					// unless an embedded resource has exactly this base name.
					global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager("Brirorex.Properties.Resources", typeof(global::Brirorex.Properties.Resources).Assembly);
					Resources.resourceMan = resourceManager;
				}
				return Resources.resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return Resources.resourceCulture;
			}
			set
			{
				Resources.resourceCulture = value;
			}
		}
	}
}
