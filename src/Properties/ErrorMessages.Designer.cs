namespace Lantevan.Lss.Logic.Implementation.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // класса с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lantevan.Lss.Logic.Implementation.Properties.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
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
        ///   Ищет локализованную строку, похожую на Невозможно создать запрос на сертификат, т.к. не найден
        ///подходящий криптопровайдер для запроса с визуализацией..
        /// </summary>
        internal static string CryptoProviderForByPassNotFound {
            get {
                return ResourceManager.GetString("CryptoProviderForByPassNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно создать запрос на сертификат, т.к. не найден
        ///подходящий криптопровайдер для хэширования..
        /// </summary>
        internal static string CryptoProviderForHashNotFound {
            get {
                return ResourceManager.GetString("CryptoProviderForHashNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подпись в конфигурационном файле лицензии «{0}» не верна.
        /// </summary>
        internal static string LicenseConfigInvalidSign {
            get {
                return ResourceManager.GetString("LicenseConfigInvalidSign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидалась только одна подпись не в конфигурационном файле лицензии..
        /// </summary>
        internal static string LicenseConfigShouldHaveSingleSign {
            get {
                return ResourceManager.GetString("LicenseConfigShouldHaveSingleSign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В конфигурационном файле лицензии «{0}» подпись выполнена другим сертификатом..
        /// </summary>
        internal static string LicenseConfigSignCertificateMismatch {
            get {
                return ResourceManager.GetString("LicenseConfigSignCertificateMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В конфигурационном файле лицензии «{0}» отсутствует сертификат..
        /// </summary>
        internal static string LicenseConfigSignHasNoCertificate {
            get {
                return ResourceManager.GetString("LicenseConfigSignHasNoCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить метку времени..
        /// </summary>
        internal static string RetrieveTimeStampFailed {
            get {
                return ResourceManager.GetString("RetrieveTimeStampFailed", resourceCulture);
            }
        }
    }
}
