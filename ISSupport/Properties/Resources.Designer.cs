namespace ISSupport.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ISSupport.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string IDS_STR_ABOUT_DLG_HEADER {
            get {
                return ResourceManager.GetString("IDS_STR_ABOUT_DLG_HEADER", resourceCulture);
            }
        }
        
        public static string IDS_STRING_COPYRIGHT {
            get {
                return ResourceManager.GetString("IDS_STRING_COPYRIGHT", resourceCulture);
            }
        }
        
        public static string IDS_STRING_ERROR_VALUE_OUT_OF_RANGE_SAVINGS {
            get {
                return ResourceManager.GetString("IDS_STRING_ERROR_VALUE_OUT_OF_RANGE_SAVINGS", resourceCulture);
            }
        }
    }
}
