/*
 * Gives typed static access to strings in the embedded resource set
 * com.dallato.app.Properties.Resources. ResourceManager is built on first read from the assembly
 * holding this class and then reused. Each string property asks it for one key under Culture,
 * which stays null unless set, so the current UI culture applies.
 */
#pragma warning disable 1591

namespace com.dallato.app.Properties {
    
    
    /// <summary>
    /// Strongly typed access to the embedded resource file "com.dallato.app.Properties.Resources";
    /// each property returns one string by its key.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built only on the first read; later reads return the cached instance.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's full name in that assembly,
                    // or GetString throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("com.dallato.app.Properties.Resources", 
                                global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(Resources)).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The field is static, so setting this changes the lookup culture for every later
            // property read in the process.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Returns null when the key is absent from the resource set.
        /// </summary>
        public static string js_get_page_souce {
            get {
                return ResourceManager.GetString("js_get_page_souce", resourceCulture);
            }
        }
        
        public static string 系统信息透析 {
            get {
                return ResourceManager.GetString("系统信息透析", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
