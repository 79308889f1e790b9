using System.Collections.Generic;

namespace Lantevan.Lss.UI.Visualization.Signing.Views
{
    /// <summary>
    /// Модель представления подписей документа.
    /// </summary>
    public sealed class SignaturesGridViewModel
    {
        public SignaturesGridViewModel()
        {
            Signs = new List<SignatureRowViewModel>();
        }

        /// <summary>
        /// Подписи верхнего уровня; соподписи вложены в них.
        /// </summary>
        public List<SignatureRowViewModel> Signs { get; set; }

        /// <summary>
        /// Скрыть панель подписей.
        /// </summary>
        public bool HideSignaturesPanel { get; set; }
    }
}
