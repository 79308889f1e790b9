using System.Windows;
using Lantevan.Lss.Logic;

namespace Lss.UI.Visualization.CertificateRequestMessaging
{
    /// <summary>
    /// Окно подтверждения запроса на сертификат. Контекст данных -
    /// <see cref="CertificateRequestMessageWindowViewModel" />.
    /// </summary>
    public partial class CertificateRequestMessageWindow : Window, IOperationAccessor
    {
        public CertificateRequestMessageWindow()
        {
            InitializeComponent();
        }
    }
}
