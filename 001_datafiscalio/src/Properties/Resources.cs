using System.Reflection;
namespace data.fiscal.io.Properties {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Resources {
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources() {
		}
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("data.fiscal.io.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		/// <summary>
		///   Looks up the localized string SqlScript.
		/// </summary>
		internal static string SqlScript {
			get {
				return ResourceManager.GetString("SqlScript", resourceCulture);
			}
		}
		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static System.Drawing.Bitmap image_mysql {
			get {
				object obj = ResourceManager.GetObject("image_mysql", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static System.Drawing.Bitmap image_oracle {
			get {
				object obj = ResourceManager.GetObject("image_oracle", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static System.Drawing.Bitmap image_postgresql {
			get {
				object obj = ResourceManager.GetObject("image_postgresql", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
		/// <summary>
		///   Looks up a localized resource of type System.Drawing.Bitmap.
		/// </summary>
		internal static System.Drawing.Bitmap image_sqlserver {
			get {
				object obj = ResourceManager.GetObject("image_sqlserver", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
	}
}
