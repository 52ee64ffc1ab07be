/*
 * Gives lazy, assembly-wide access to the embedded resource set named
 * Melvaria.Properties.Resources, plus a culture override held in static state shared by every
 * caller.
 */
namespace Melvaria.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Cached manager, created on the first ResourceManager read and returned unchanged by
        /// every later read.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override shared by all callers; it stays null until the Culture setter assigns a
        /// value.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is built only when the cache is still null, so every later call gets
                // back the same instance.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's full name in this assembly,
                    // or lookups through this manager will not find it.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Melvaria.Properties.Resources", typeof(Resources).Assembly);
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
    }
}
