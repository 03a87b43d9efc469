namespace SpotlightView.Properties {
    /// <summary>
    ///   厳密に型指定されたリソース クラスなどを検索するためのメソッドを持つ、
    ///   ローカライズされた文字列などを返す、リソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder によって自動生成されました
    // クラスが変更された場合を除き StronglyTypedResourceBuilder は
    // ResGen または Visual Studio のようなツールを使用して
    // .resx ファイルから生成されます。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SpotlightView.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string B_CLOSE {
            get {
                return ResourceManager.GetString("B_CLOSE", resourceCulture);
            }
        }
        
        public static string B_COPY {
            get {
                return ResourceManager.GetString("B_COPY", resourceCulture);
            }
        }
        
        public static string B_STOP {
            get {
                return ResourceManager.GetString("B_STOP", resourceCulture);
            }
        }
        
        public static string B_WALL {
            get {
                return ResourceManager.GetString("B_WALL", resourceCulture);
            }
        }
        
        public static string C_CLIP {
            get {
                return ResourceManager.GetString("C_CLIP", resourceCulture);
            }
        }
        
        public static string C_COPY {
            get {
                return ResourceManager.GetString("C_COPY", resourceCulture);
            }
        }
        
        public static string C_OPEN {
            get {
                return ResourceManager.GetString("C_OPEN", resourceCulture);
            }
        }
        
        public static string C_SaverSet {
            get {
                return ResourceManager.GetString("C_SaverSet", resourceCulture);
            }
        }
        
        public static string C_YEAR {
            get {
                return ResourceManager.GetString("C_YEAR", resourceCulture);
            }
        }
        
        public static string E_COPY {
            get {
                return ResourceManager.GetString("E_COPY", resourceCulture);
            }
        }
        
        public static string E_COPYMAX {
            get {
                return ResourceManager.GetString("E_COPYMAX", resourceCulture);
            }
        }
        
        public static string E_Image {
            get {
                return ResourceManager.GetString("E_Image", resourceCulture);
            }
        }
        
        public static string E_NotFound {
            get {
                return ResourceManager.GetString("E_NotFound", resourceCulture);
            }
        }
        
        public static string L_Date {
            get {
                return ResourceManager.GetString("L_Date", resourceCulture);
            }
        }
        
        public static string L_Lang {
            get {
                return ResourceManager.GetString("L_Lang", resourceCulture);
            }
        }
        
        public static string L_Time {
            get {
                return ResourceManager.GetString("L_Time", resourceCulture);
            }
        }
        
        public static string M_AllFolder {
            get {
                return ResourceManager.GetString("M_AllFolder", resourceCulture);
            }
        }
        
        public static string M_Close {
            get {
                return ResourceManager.GetString("M_Close", resourceCulture);
            }
        }
        
        public static string M_Config {
            get {
                return ResourceManager.GetString("M_Config", resourceCulture);
            }
        }
        
        public static string M_COPY {
            get {
                return ResourceManager.GetString("M_COPY", resourceCulture);
            }
        }
        
        public static string M_Delete {
            get {
                return ResourceManager.GetString("M_Delete", resourceCulture);
            }
        }
        
        public static string M_FOLDER {
            get {
                return ResourceManager.GetString("M_FOLDER", resourceCulture);
            }
        }
        
        public static string M_IMAGE {
            get {
                return ResourceManager.GetString("M_IMAGE", resourceCulture);
            }
        }
        
        public static string M_Maxm {
            get {
                return ResourceManager.GetString("M_Maxm", resourceCulture);
            }
        }
        
        public static string M_Mini {
            get {
                return ResourceManager.GetString("M_Mini", resourceCulture);
            }
        }
        
        public static string M_Move {
            get {
                return ResourceManager.GetString("M_Move", resourceCulture);
            }
        }
        
        public static string M_MRUDel {
            get {
                return ResourceManager.GetString("M_MRUDel", resourceCulture);
            }
        }
        
        public static string M_ReOrg {
            get {
                return ResourceManager.GetString("M_ReOrg", resourceCulture);
            }
        }
        
        public static string M_Resent {
            get {
                return ResourceManager.GetString("M_Resent", resourceCulture);
            }
        }
        
        public static string M_Resize {
            get {
                return ResourceManager.GetString("M_Resize", resourceCulture);
            }
        }
        
        public static string M_SaverSet {
            get {
                return ResourceManager.GetString("M_SaverSet", resourceCulture);
            }
        }
        
        public static string M_SearchStop {
            get {
                return ResourceManager.GetString("M_SearchStop", resourceCulture);
            }
        }
        
        public static string M_Select {
            get {
                return ResourceManager.GetString("M_Select", resourceCulture);
            }
        }
        
        public static string M_SelFolder {
            get {
                return ResourceManager.GetString("M_SelFolder", resourceCulture);
            }
        }
        
        public static string M_Spotlight {
            get {
                return ResourceManager.GetString("M_Spotlight", resourceCulture);
            }
        }
        
        public static string M_TimeSet {
            get {
                return ResourceManager.GetString("M_TimeSet", resourceCulture);
            }
        }
        
        public static string M_Version {
            get {
                return ResourceManager.GetString("M_Version", resourceCulture);
            }
        }
        
        public static string M_WALLPAPER {
            get {
                return ResourceManager.GetString("M_WALLPAPER", resourceCulture);
            }
        }
        
        public static string T_ALLIMAGE {
            get {
                return ResourceManager.GetString("T_ALLIMAGE", resourceCulture);
            }
        }
        
        public static string T_APPNAME {
            get {
                return ResourceManager.GetString("T_APPNAME", resourceCulture);
            }
        }
        
        public static string T_Close {
            get {
                return ResourceManager.GetString("T_Close", resourceCulture);
            }
        }
        
        public static string T_FOLDER {
            get {
                return ResourceManager.GetString("T_FOLDER", resourceCulture);
            }
        }
        
        public static string T_IMAGE {
            get {
                return ResourceManager.GetString("T_IMAGE", resourceCulture);
            }
        }
        
        public static string T_OK {
            get {
                return ResourceManager.GetString("T_OK", resourceCulture);
            }
        }
        
        public static string T_Setting {
            get {
                return ResourceManager.GetString("T_Setting", resourceCulture);
            }
        }
        
        public static string T_WALL {
            get {
                return ResourceManager.GetString("T_WALL", resourceCulture);
            }
        }
    }
}
