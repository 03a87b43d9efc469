namespace SpotlightView.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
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
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup 操作の現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        
        /// <summary>
        ///   'Close' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string B_CLOSE {
            get {
                return ResourceManager.GetString("B_CLOSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   '...' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string B_COPY {
            get {
                return ResourceManager.GetString("B_COPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Stop' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string B_STOP {
            get {
                return ResourceManager.GetString("B_STOP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Copy wallpaper' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string B_WALL {
            get {
                return ResourceManager.GetString("B_WALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Retrieve image as clipboard' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string C_CLIP {
            get {
                return ResourceManager.GetString("C_CLIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Copy to folder' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string C_COPY {
            get {
                return ResourceManager.GetString("C_COPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Open file' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string C_OPEN {
            get {
                return ResourceManager.GetString("C_OPEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'This application is screensaver version.
        ///Do you want to open the settings dialog?' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string C_SaverSet {
            get {
                return ResourceManager.GetString("C_SaverSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Display year' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string C_YEAR {
            get {
                return ResourceManager.GetString("C_YEAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Copy complete.' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string E_COPY {
            get {
                return ResourceManager.GetString("E_COPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Copy was interrupted because the maximum number of copies was reached.' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string E_COPYMAX {
            get {
                return ResourceManager.GetString("E_COPYMAX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Image' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string E_Image {
            get {
                return ResourceManager.GetString("E_Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   '"{0}" not found.
        ///Please select another folder.' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string E_NotFound {
            get {
                return ResourceManager.GetString("E_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Date' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string L_Date {
            get {
                return ResourceManager.GetString("L_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Language' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string L_Lang {
            get {
                return ResourceManager.GetString("L_Lang", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Time' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string L_Time {
            get {
                return ResourceManager.GetString("L_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Select all folder' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_AllFolder {
            get {
                return ResourceManager.GetString("M_AllFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   '&amp;Copy to folder...' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_COPY {
            get {
                return ResourceManager.GetString("M_COPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Confirm deletion' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_Delete {
            get {
                return ResourceManager.GetString("M_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   '&amp;Open file' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_FOLDER {
            get {
                return ResourceManager.GetString("M_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Open file' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_IMAGE {
            get {
                return ResourceManager.GetString("M_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Recent folders' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_ResentFolder {
            get {
                return ResourceManager.GetString("M_ResentFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Interrupt' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_SearchStop {
            get {
                return ResourceManager.GetString("M_SearchStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Select' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_Select {
            get {
                return ResourceManager.GetString("M_Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Select folder' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_SelFolder {
            get {
                return ResourceManager.GetString("M_SelFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Spotlight' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_Spotlight {
            get {
                return ResourceManager.GetString("M_Spotlight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Time setting' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_TimeSet {
            get {
                return ResourceManager.GetString("M_TimeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Wallpaper' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string M_WALLPAPER {
            get {
                return ResourceManager.GetString("M_WALLPAPER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'All images' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_ALLIMAGE {
            get {
                return ResourceManager.GetString("T_ALLIMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Spotlight Viewer' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_APPNAME {
            get {
                return ResourceManager.GetString("T_APPNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Close' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_Close {
            get {
                return ResourceManager.GetString("T_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Folder selection' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_FOLDER {
            get {
                return ResourceManager.GetString("T_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Image selection' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_IMAGE {
            get {
                return ResourceManager.GetString("T_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'OK' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_OK {
            get {
                return ResourceManager.GetString("T_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Setting' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_Setting {
            get {
                return ResourceManager.GetString("T_Setting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   'Wallpaper' に類似したローカライズされた文字列を検索します。
        /// </summary>
        public static string T_WALL {
            get {
                return ResourceManager.GetString("T_WALL", resourceCulture);
            }
        }
    }
}
