namespace Dorvafen.ScriptExchangeAdapter {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Constants {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Constants() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dorvafen.ScriptExchangeAdapter.Constants", typeof(Constants).Assembly);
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
            set {
                resourceCulture = value;
            }
        }
        
        public static string Checksum_PrimeNumber {
            get {
                return ResourceManager.GetString("Checksum_PrimeNumber", resourceCulture);
            }
        }
        
        public static string CheckSum_Value_10 {
            get {
                return ResourceManager.GetString("CheckSum_Value_10", resourceCulture);
            }
        }
        
        public static string SCID_Size {
            get {
                return ResourceManager.GetString("SCID_Size", resourceCulture);
            }
        }
        
        public static string UniqueNumber_CharacterList {
            get {
                return ResourceManager.GetString("UniqueNumber_CharacterList", resourceCulture);
            }
        }
        
        public static string UniqueNumber_Size {
            get {
                return ResourceManager.GetString("UniqueNumber_Size", resourceCulture);
            }
        }
    }
}
