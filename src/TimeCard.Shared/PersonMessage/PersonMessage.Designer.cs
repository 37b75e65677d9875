namespace Brabenia.TimeCard.PersonMessage {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PersonMessage {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PersonMessage() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brabenia.TimeCard.PersonMessage.PersonMessage", typeof(PersonMessage).Assembly);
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
        public static string AllMessagesSetRead {
            get {
                return ResourceManager.GetString("AllMessagesSetRead", resourceCulture);
            }
        }
        public static string ErrorMessageAlreadyRead {
            get {
                return ResourceManager.GetString("ErrorMessageAlreadyRead", resourceCulture);
            }
        }
        public static string ErrorMessageNotExisting {
            get {
                return ResourceManager.GetString("ErrorMessageNotExisting", resourceCulture);
            }
        }
        public static string ErrorUpdateMessage {
            get {
                return ResourceManager.GetString("ErrorUpdateMessage", resourceCulture);
            }
        }
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        public static string MessageSetRead {
            get {
                return ResourceManager.GetString("MessageSetRead", resourceCulture);
            }
        }
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        public static string NoMessages {
            get {
                return ResourceManager.GetString("NoMessages", resourceCulture);
            }
        }
        public static string PostboxHeader {
            get {
                return ResourceManager.GetString("PostboxHeader", resourceCulture);
            }
        }
        public static string Read {
            get {
                return ResourceManager.GetString("Read", resourceCulture);
            }
        }
        public static string ReadAll {
            get {
                return ResourceManager.GetString("ReadAll", resourceCulture);
            }
        }
        public static string ReadOn {
            get {
                return ResourceManager.GetString("ReadOn", resourceCulture);
            }
        }
        public static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }
    }
}
