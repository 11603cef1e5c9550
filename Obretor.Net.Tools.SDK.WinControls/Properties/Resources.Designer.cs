namespace Obretor.Net.Tools.SDK.WinControls.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Obretor.Net.Tools.SDK.WinControls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap folder_16 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("folder_16", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap folder_32 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("folder_32", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap search_16 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("search_16", resourceCulture)));
            }
        }
    }
}
