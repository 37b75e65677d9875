#pragma warning disable 1591

namespace Brabenia.TimeCard.Errors {
    /// <summary>
    ///   指定された型の厳密に型指定されたリソース クラスで、ローカライズされた文字列などを検索します。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ErrorTextResource {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorTextResource() {
        }

        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.Errors.ErrorTextResource", typeof(ErrorTextResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべてのリソース検索の現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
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
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180001 {
            get {
                return ResourceManager.GetString("Err_180001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180002 {
            get {
                return ResourceManager.GetString("Err_180002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180003 {
            get {
                return ResourceManager.GetString("Err_180003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180004 {
            get {
                return ResourceManager.GetString("Err_180004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180005 {
            get {
                return ResourceManager.GetString("Err_180005", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180006 {
            get {
                return ResourceManager.GetString("Err_180006", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180007 {
            get {
                return ResourceManager.GetString("Err_180007", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180008 {
            get {
                return ResourceManager.GetString("Err_180008", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_180010 {
            get {
                return ResourceManager.GetString("Err_180010", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200001 {
            get {
                return ResourceManager.GetString("Err_200001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200002 {
            get {
                return ResourceManager.GetString("Err_200002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200003 {
            get {
                return ResourceManager.GetString("Err_200003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200004 {
            get {
                return ResourceManager.GetString("Err_200004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200010 {
            get {
                return ResourceManager.GetString("Err_200010", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200011 {
            get {
                return ResourceManager.GetString("Err_200011", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200012 {
            get {
                return ResourceManager.GetString("Err_200012", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200013 {
            get {
                return ResourceManager.GetString("Err_200013", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200014 {
            get {
                return ResourceManager.GetString("Err_200014", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200015 {
            get {
                return ResourceManager.GetString("Err_200015", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200016 {
            get {
                return ResourceManager.GetString("Err_200016", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200017 {
            get {
                return ResourceManager.GetString("Err_200017", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200018 {
            get {
                return ResourceManager.GetString("Err_200018", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200019 {
            get {
                return ResourceManager.GetString("Err_200019", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200020 {
            get {
                return ResourceManager.GetString("Err_200020", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200021 {
            get {
                return ResourceManager.GetString("Err_200021", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200022 {
            get {
                return ResourceManager.GetString("Err_200022", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200023 {
            get {
                return ResourceManager.GetString("Err_200023", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200024 {
            get {
                return ResourceManager.GetString("Err_200024", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200025 {
            get {
                return ResourceManager.GetString("Err_200025", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200026 {
            get {
                return ResourceManager.GetString("Err_200026", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200027 {
            get {
                return ResourceManager.GetString("Err_200027", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200028 {
            get {
                return ResourceManager.GetString("Err_200028", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200031 {
            get {
                return ResourceManager.GetString("Err_200031", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200053 {
            get {
                return ResourceManager.GetString("Err_200053", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200100 {
            get {
                return ResourceManager.GetString("Err_200100", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200101 {
            get {
                return ResourceManager.GetString("Err_200101", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200300 {
            get {
                return ResourceManager.GetString("Err_200300", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200400 {
            get {
                return ResourceManager.GetString("Err_200400", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200401 {
            get {
                return ResourceManager.GetString("Err_200401", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200402 {
            get {
                return ResourceManager.GetString("Err_200402", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200403 {
            get {
                return ResourceManager.GetString("Err_200403", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200404 {
            get {
                return ResourceManager.GetString("Err_200404", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200500 {
            get {
                return ResourceManager.GetString("Err_200500", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200600 {
            get {
                return ResourceManager.GetString("Err_200600", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200601 {
            get {
                return ResourceManager.GetString("Err_200601", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200602 {
            get {
                return ResourceManager.GetString("Err_200602", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200700 {
            get {
                return ResourceManager.GetString("Err_200700", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200701 {
            get {
                return ResourceManager.GetString("Err_200701", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200702 {
            get {
                return ResourceManager.GetString("Err_200702", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200703 {
            get {
                return ResourceManager.GetString("Err_200703", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200704 {
            get {
                return ResourceManager.GetString("Err_200704", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200705 {
            get {
                return ResourceManager.GetString("Err_200705", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200706 {
            get {
                return ResourceManager.GetString("Err_200706", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200707 {
            get {
                return ResourceManager.GetString("Err_200707", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200708 {
            get {
                return ResourceManager.GetString("Err_200708", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200709 {
            get {
                return ResourceManager.GetString("Err_200709", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200710 {
            get {
                return ResourceManager.GetString("Err_200710", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200711 {
            get {
                return ResourceManager.GetString("Err_200711", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200712 {
            get {
                return ResourceManager.GetString("Err_200712", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200713 {
            get {
                return ResourceManager.GetString("Err_200713", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200714 {
            get {
                return ResourceManager.GetString("Err_200714", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_200715 {
            get {
                return ResourceManager.GetString("Err_200715", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_210000 {
            get {
                return ResourceManager.GetString("Err_210000", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_210001 {
            get {
                return ResourceManager.GetString("Err_210001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_210002 {
            get {
                return ResourceManager.GetString("Err_210002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220001 {
            get {
                return ResourceManager.GetString("Err_220001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220002 {
            get {
                return ResourceManager.GetString("Err_220002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220003 {
            get {
                return ResourceManager.GetString("Err_220003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220005 {
            get {
                return ResourceManager.GetString("Err_220005", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220006 {
            get {
                return ResourceManager.GetString("Err_220006", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220007 {
            get {
                return ResourceManager.GetString("Err_220007", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220008 {
            get {
                return ResourceManager.GetString("Err_220008", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220009 {
            get {
                return ResourceManager.GetString("Err_220009", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220010 {
            get {
                return ResourceManager.GetString("Err_220010", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220011 {
            get {
                return ResourceManager.GetString("Err_220011", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220012 {
            get {
                return ResourceManager.GetString("Err_220012", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220013 {
            get {
                return ResourceManager.GetString("Err_220013", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220014 {
            get {
                return ResourceManager.GetString("Err_220014", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220015 {
            get {
                return ResourceManager.GetString("Err_220015", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220016 {
            get {
                return ResourceManager.GetString("Err_220016", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220017 {
            get {
                return ResourceManager.GetString("Err_220017", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220018 {
            get {
                return ResourceManager.GetString("Err_220018", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220019 {
            get {
                return ResourceManager.GetString("Err_220019", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220020 {
            get {
                return ResourceManager.GetString("Err_220020", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220021 {
            get {
                return ResourceManager.GetString("Err_220021", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220022 {
            get {
                return ResourceManager.GetString("Err_220022", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220023 {
            get {
                return ResourceManager.GetString("Err_220023", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220024 {
            get {
                return ResourceManager.GetString("Err_220024", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220025 {
            get {
                return ResourceManager.GetString("Err_220025", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220026 {
            get {
                return ResourceManager.GetString("Err_220026", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_220027 {
            get {
                return ResourceManager.GetString("Err_220027", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_230001 {
            get {
                return ResourceManager.GetString("Err_230001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_230002 {
            get {
                return ResourceManager.GetString("Err_230002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_230003 {
            get {
                return ResourceManager.GetString("Err_230003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_230004 {
            get {
                return ResourceManager.GetString("Err_230004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_230005 {
            get {
                return ResourceManager.GetString("Err_230005", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_230006 {
            get {
                return ResourceManager.GetString("Err_230006", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240001 {
            get {
                return ResourceManager.GetString("Err_240001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240002 {
            get {
                return ResourceManager.GetString("Err_240002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240003 {
            get {
                return ResourceManager.GetString("Err_240003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240004 {
            get {
                return ResourceManager.GetString("Err_240004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240005 {
            get {
                return ResourceManager.GetString("Err_240005", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240006 {
            get {
                return ResourceManager.GetString("Err_240006", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240007 {
            get {
                return ResourceManager.GetString("Err_240007", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240008 {
            get {
                return ResourceManager.GetString("Err_240008", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240009 {
            get {
                return ResourceManager.GetString("Err_240009", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240010 {
            get {
                return ResourceManager.GetString("Err_240010", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240011 {
            get {
                return ResourceManager.GetString("Err_240011", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240012 {
            get {
                return ResourceManager.GetString("Err_240012", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240013 {
            get {
                return ResourceManager.GetString("Err_240013", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240014 {
            get {
                return ResourceManager.GetString("Err_240014", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240015 {
            get {
                return ResourceManager.GetString("Err_240015", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240016 {
            get {
                return ResourceManager.GetString("Err_240016", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240017 {
            get {
                return ResourceManager.GetString("Err_240017", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240100 {
            get {
                return ResourceManager.GetString("Err_240100", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_240101 {
            get {
                return ResourceManager.GetString("Err_240101", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_250001 {
            get {
                return ResourceManager.GetString("Err_250001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_250002 {
            get {
                return ResourceManager.GetString("Err_250002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_250003 {
            get {
                return ResourceManager.GetString("Err_250003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_250004 {
            get {
                return ResourceManager.GetString("Err_250004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260001 {
            get {
                return ResourceManager.GetString("Err_260001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260002 {
            get {
                return ResourceManager.GetString("Err_260002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260003 {
            get {
                return ResourceManager.GetString("Err_260003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260004 {
            get {
                return ResourceManager.GetString("Err_260004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260005 {
            get {
                return ResourceManager.GetString("Err_260005", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260006 {
            get {
                return ResourceManager.GetString("Err_260006", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260010 {
            get {
                return ResourceManager.GetString("Err_260010", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260011 {
            get {
                return ResourceManager.GetString("Err_260011", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260020 {
            get {
                return ResourceManager.GetString("Err_260020", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260101 {
            get {
                return ResourceManager.GetString("Err_260101", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260102 {
            get {
                return ResourceManager.GetString("Err_260102", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260103 {
            get {
                return ResourceManager.GetString("Err_260103", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260104 {
            get {
                return ResourceManager.GetString("Err_260104", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260110 {
            get {
                return ResourceManager.GetString("Err_260110", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260120 {
            get {
                return ResourceManager.GetString("Err_260120", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260130 {
            get {
                return ResourceManager.GetString("Err_260130", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260201 {
            get {
                return ResourceManager.GetString("Err_260201", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260202 {
            get {
                return ResourceManager.GetString("Err_260202", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260203 {
            get {
                return ResourceManager.GetString("Err_260203", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_260204 {
            get {
                return ResourceManager.GetString("Err_260204", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_270001 {
            get {
                return ResourceManager.GetString("Err_270001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_270002 {
            get {
                return ResourceManager.GetString("Err_270002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_270003 {
            get {
                return ResourceManager.GetString("Err_270003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_270004 {
            get {
                return ResourceManager.GetString("Err_270004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330001 {
            get {
                return ResourceManager.GetString("Err_330001", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330002 {
            get {
                return ResourceManager.GetString("Err_330002", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330003 {
            get {
                return ResourceManager.GetString("Err_330003", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330004 {
            get {
                return ResourceManager.GetString("Err_330004", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330005 {
            get {
                return ResourceManager.GetString("Err_330005", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330006 {
            get {
                return ResourceManager.GetString("Err_330006", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330007 {
            get {
                return ResourceManager.GetString("Err_330007", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330008 {
            get {
                return ResourceManager.GetString("Err_330008", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330009 {
            get {
                return ResourceManager.GetString("Err_330009", resourceCulture);
            }
        }

        /// <summary>
        ///   '{0}' に該当するローカライズされた文字列を検索します。
        /// </summary>
        public static string Err_330010 {
            get {
                return ResourceManager.GetString("Err_330010", resourceCulture);
            }
        }
    }
}
